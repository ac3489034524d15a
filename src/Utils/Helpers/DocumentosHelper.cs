/*
 * Classifies, cleans, formats and derives identity numbers. Short DNI-style numbers have 4 to 8
 * characters, and 11-digit CUIT numbers are a two-digit prefix, the DNI padded to eight digits,
 * and a check digit. Length alone separates DNI from CUIT, while the prefix switch and
 * CalcularDigitoVerificador decide whether a CUIT is valid. Procesar ties these together: it
 * cleans the input with Limpiar, then returns the number, a description and a prefix, or throws.
 * When the check digit cannot be computed, deriving a CUIT from a DNI retries with a second
 * prefix.
 */
using System.Text;
using TalsaVan.Mobile.App.Models;

namespace TalsaVan.Mobile.App.Utils.Helpers;

public static class DocumentosHelper
{
    #region Métodos públicos

    /// <summary>
    /// The &amp;&amp; chain checks length and prefix before ObtenerPrefijoCuit parses the first two
    /// characters, so short or odd input returns false instead of throwing. Only prefixes 30, 33
    /// and 34 count as a company.
    /// </summary>
    public static bool EsDeEmpresa(string documento)
    {
        return (EsCuit(documento) && VerificarDigitosCuit(documento) && ObtenerPrefijoCuit(documento) == PrefijoCuit.Empresa);
    }

    public static PrefijoCuit ObtenerPrefijoCuit(string documento)
    {
        // If the first characters are not digits, int.Parse throws FormatException; input shorter
        // than two characters throws before the switch is reached.
        var prefijo = int.Parse(documento.Substring(0, 2));
        switch (prefijo)
        {
            case 20:
                return PrefijoCuit.Masculino;

            case 27:
                return PrefijoCuit.Femenino;

            case 30:
            case 33:
            case 34:
                return PrefijoCuit.Empresa;

            case 23:
            case 24:
                return PrefijoCuit.Indeterminado;

            default:
                throw new Exception("El documento recibido no es válido.");
        }
    }

    /// <summary>
    /// Returns the middle eight digits of an 11-digit value, the whole value for 1 to 8 digits, and
    /// 0 for any other length, including empty. For "20123456786" the result is 12345678.
    /// </summary>
    public static int ObtenerDni(string documento, bool docEstaLimpio = false)
    {
        if (!docEstaLimpio)
        {
            documento = Limpiar(documento);
        }

        int longitud = documento.Length;

        if (longitud == 11)
        {
            return int.Parse(documento.Substring(2, 8));
        }
        else if (longitud >= 1 && longitud <= 8)
        {
            return int.Parse(documento);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// A DNI gives up to two candidate CUITs, male first and then female, and drops any that cannot
    /// be computed. Anything else, even text that is not a valid number, is returned unchanged as
    /// the only element.
    /// </summary>
    public static IList<string> ObtenerCuit(string documento)
    {
        IList<string> lista = new List<string>();
        if (EsDni(documento))
        {
            string cuil;
            cuil = CalcularCuit(documento, PrefijoCuit.Masculino);
            if (!string.IsNullOrEmpty(cuil))
            {
                lista.Add(cuil);
            }
            cuil = CalcularCuit(documento, PrefijoCuit.Femenino);
            if (!string.IsNullOrEmpty(cuil))
            {
                lista.Add(cuil);
            }
        }
        else
        {
            lista.Add(documento);
        }

        return lista;
    }

    /// <summary>
    /// The input is cleaned first, so "12.345.678" and "12345678" give the same CUIT.
    /// </summary>
    public static string CalcularCuit(string documento, PrefijoCuit prefijoCuit)
    {
        return CalcularCuit(Limpiar(documento), prefijoCuit, true);
    }

    /// <summary>
    /// Checks only length and prefix, not the check digit.
    /// </summary>
    public static bool ValidarCuitParaCI(string cuit)
    {
        if (cuit.Length == 11)
        {
            var prefijo = int.Parse(cuit.Substring(0, 2));
            switch (prefijo)
            {
                case 20:
                case 23:
                case 24:
                case 27:
                case 30:
                case 33:
                case 34:
                    return true;

                default:
                    return false;
            }
        }
        else
        {
            return false;
        }
    }

    public static bool EsCuit(string documento)
    {
        if (string.IsNullOrEmpty(documento))
        {
            return false;
        }

        return (documento.Trim().Length == 11);
    }

    public static bool EsDni(string documento)
    {
        if (string.IsNullOrEmpty(documento))
        {
            return false;
        }

        int nroCaracteres = documento.Trim().Length;

        return (nroCaracteres >= 4 && nroCaracteres <= 8);
    }

    public static bool EsDniEstricto(string documento)
    {
        if (string.IsNullOrEmpty(documento))
        {
            return false;
        }

        return (documento.Trim().Length == 8);
    }

    /// <summary>
    /// Accepts the same seven prefixes as ValidarCuitParaCI but compares them as text, so no parse
    /// exception can occur.
    /// </summary>
    public static bool VerificarDigitosCuit(string documento)
    {
        if (documento.Length == 11)
        {
            var cuitInicial = documento.Substring(0, 2);
            switch (cuitInicial)
            {
                case "20":
                case "30":
                case "23":
                case "33":
                case "24":
                case "34":
                case "27":
                    return true;

                default:
                    return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Also accepts 2 or 3 characters, which EsDni rejects.
    /// </summary>
    public static bool EsDocumentoValido(string documento)
    {
        return (EsCuit(documento) || EsDni(documento) || (documento.Trim().Length >= 2 && documento.Trim().Length < 4));
    }

    /// <summary>
    /// Keeps only the characters 0 to 9 and removes leading zeros, so "00.123.456-" becomes
    /// "123456". Null or empty input is returned as it is.
    /// </summary>
    public static string Limpiar(string documento)
    {
        if (string.IsNullOrEmpty(documento))
        {
            return documento;
        }

        string docLimpio = documento.Trim();
        StringBuilder sbNuevo = new StringBuilder();
        foreach (var c in docLimpio)
        {
            if (c >= '0' && c <= '9')
            {
                sbNuevo.Append(c);
            }
        }
        return sbNuevo.ToString().TrimStart('0');
    }

    public static bool CuitEsValido(string cuit)
    {
        // Any exception, such as a non-digit character or a remainder of 1 in
        // CalcularDigitoVerificador, makes the result false.
        try
        {
            if (!EsCuit(cuit))
            {
                return false;
            }

            string digitoVerificador = cuit.Substring(cuit.Length - 1, 1);
            string verificador = CalcularDigitoVerificador(cuit);
            return (digitoVerificador == verificador) && (ValidarCuitParaCI(cuit));
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static string CalcularDigitoVerificador(string cuit)
    {
        // Uses only the first ten characters and weights them from the rightmost, with weights
        // cycling from 2 to 7. For "2012345678": 8*2+7*3+6*4+5*5+4*6+3*7+2*2+1*3+0*4+2*5 = 148;
        // 148 % 11 = 5; digit = 11 - 5 = 6.
        string cuitString = cuit.Trim().Substring(0, 10);
        int intPrecalculoDig = 2;
        int intCalculo = 0;
        int intLongCuit = cuitString.Length;
        for (int i = cuitString.Length; i > 0; i--)
        {
            // Weight 8 is never applied; it wraps back to 2, which gives the 2 to 7 cycle.
            if (intPrecalculoDig == 8)
            {
                intPrecalculoDig = 2;
            }
            int intCuit = Convert.ToInt32(cuitString.Substring(intLongCuit - 1, 1));
            intCalculo = intCalculo + (intCuit * intPrecalculoDig);
            intLongCuit--;
            intPrecalculoDig++;
        }
        int intModCalculo = intCalculo % 11;
        int intDigito;
        if (intModCalculo == 0)
        {
            intDigito = 0;
        }
        else if (intModCalculo == 1)
        {
            // A remainder of 1 would need the two-digit value 10, so it throws. The private
            // CalcularCuit catches this and tries its second prefix.
            throw new Exception("Error en el calculo, el resto = 1");
        }
        else
        {
            intDigito = 11 - intModCalculo;
        }

        return intDigito.ToString();
    }

    public static string Formatear(string doc)
    {
        if (EsDni(doc))
        {
            // Trimmed as EsDni counts it, so surrounding spaces do not shift the dots.
            doc = doc.Trim();
            int longitud = doc.Length;
            switch (longitud)
            {
                case 4:
                case 5:
                case 6:
                    // Dots group thousands from the right, so "12345" becomes "12.345" and
                    // "12345678" becomes "12.345.678".
                    return string.Format("{0}.{1}", doc.Substring(0, longitud - 3), doc.Substring(longitud - 3));

                case 7:
                case 8:
                    return string.Format("{0}.{1}.{2}", doc.Substring(0, longitud - 6),
                                                        doc.Substring(longitud - 6, 3),
                                                        doc.Substring(longitud - 3));

                default:
                    return doc;
            }
        }
        else if (EsCuit(doc))
        {
            doc = doc.Trim();
            // An 11-character value is split 2-8-1, so "20123456786" becomes "20-12345678-6".
            return string.Format("{0}-{1}-{2}", doc.Substring(0, 2), doc.Substring(2, 8), doc.Substring(10, 1));
        }
        else
        {
            return doc;
        }
    }

    public static void Procesar(string documento, out string novedad, out string documentoLimpio, out long idx, out PrefijoCuit prefijoCuit)
    {
        // The checks run on the cleaned value, so separators and leading zeros do not count toward
        // the length. Empty input, a cleaned length of 1 to 3, 9 or 10, or an 11-digit value that
        // fails CuitEsValido all throw.
        documentoLimpio = Limpiar(documento);
        if (EsDni(documentoLimpio))
        {
            idx = ObtenerDni(documentoLimpio, true);
            novedad = "Es un DNI/LC/LE/CI";
            prefijoCuit = PrefijoCuit.Indeterminado;
        }
        else if (EsCuit(documentoLimpio) && CuitEsValido(documentoLimpio))
        {
            // For a CUIT, idx holds the embedded DNI, not the full number.
            idx = ObtenerDni(documentoLimpio, true);
            novedad = "Es un CUIT/CUIL/CDI";
            prefijoCuit = ObtenerPrefijoCuit(documentoLimpio);
        }
        else
        {
            throw new Exception("Documento inválido.");
        }
    }

    /// <summary>
    /// The shorter overloads discard the outputs they do not expose.
    /// </summary>
    public static void Procesar(string documento, out string novedad, out string documentoLimpio, out long idx)
    {
        Procesar(documento, out novedad, out documentoLimpio, out idx, out _);
    }

    public static void Procesar(string documento, out string novedad, out string documentoLimpio)
    {
        Procesar(documento, out novedad, out documentoLimpio, out _, out _);
    }

    public static void Procesar(string documento, out string novedad)
    {
        Procesar(documento, out novedad, out _, out _, out _);
    }
    #endregion

    #region Métodos privados

    /// <summary>
    /// primeraPasada picks the first prefix for the kind. On the retry, male and female both use 23
    /// and a company uses 33. Indeterminado, or any other kind, returns empty without computing
    /// anything.
    /// </summary>
    private static string CalcularCuit(string documento, PrefijoCuit prefijoCuit, bool primeraPasada)
    {
        string prefijo;
        switch (prefijoCuit)
        {
            case PrefijoCuit.Empresa:
                prefijo = primeraPasada ? "30" : "33";
                break;

            case PrefijoCuit.Masculino:
                prefijo = primeraPasada ? "20" : "23";
                break;

            case PrefijoCuit.Femenino:
                prefijo = primeraPasada ? "27" : "23";
                break;

            default:
                return string.Empty;
        }
        // The DNI takes eight digits in a CUIT, so a shorter one is padded with leading zeros.
        string cuit = prefijo + documento.PadLeft(8, '0');
        try
        {
            string digitoVerificador = CalcularDigitoVerificador(cuit);
            cuit += digitoVerificador;
            return cuit;
        }
        catch
        {
            // Only one retry is made. If the second prefix also leaves a remainder of 1, the
            // result is empty, which ObtenerCuit leaves out.
            if (primeraPasada)
            {
                return CalcularCuit(documento, prefijoCuit, false);
            }
            else
            {
                return string.Empty;
            }
        }
    }
    #endregion
}
