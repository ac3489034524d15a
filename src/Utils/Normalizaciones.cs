using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.Utils
{
    public static class Normalizaciones
    {
        public static string FormatearNombreCompleto(string nombre, string apellido)
        {
            if (string.IsNullOrWhiteSpace(nombre))
            {
                return string.Empty;
            }

            // An empty nombre gives "" even if apellido is set. An empty apellido leaves a
            // trailing space after the name.
            return string.Format("{0} {1}", FormatearNombre(nombre), FormatearNombre(apellido));
        }

        public static string FormatearNombre(string nombre)
        {
            if (string.IsNullOrWhiteSpace(nombre))
            {
                return string.Empty;
            }

            // Splits on single spaces only. Repeated inner spaces become empty items and survive,
            // while Trim removes only the ends.
            return string.Join(" ", nombre.Split(' ').Select(item => item.ToCamel())).Trim();
        }

        public static string FormatearDni(string dni)
        {
            if (string.IsNullOrWhiteSpace(dni))
            {
                return string.Empty;
            }

            // An 11-digit value is taken as a CUIT, and its middle 8 digits are the DNI:
            // 20123456783 gives 12345678, shown as "12.345.678".
            if (dni.Length == 11)
            {
                dni = dni.Substring(2, 8);
            }

            // Throws FormatException if the text holds anything but digits, including separators
            // already present.
            return int.Parse(dni).ToString("##0,000", new CultureInfo("es-AR"));
        }

        public static string ToCamel(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            // First character is upper-cased and the rest lower-cased, using the current culture.
            return value.Substring(0, 1).ToUpper() + value.Substring(1).ToLower();
        }

        /// <summary>
        /// Se usa para 'mostrar' correos del usuario. Toma como ejemplo usuario@dominio.example
        /// y retorna us*****@dominio.example.
        /// toma las primeras 2 letras y agrega 5 asteriscos seguido por @ y el dominio
        /// </summary>
        /// <param name="email">Correo que el usuario ingresó</param>
        /// <returns>String con los dos primeros caracteres seguido de 5 asteriscos</returns>
        public static string OfuscarEmail(string email)
        {
            string[] correo = email.Split('@');
            // Local parts of two characters or fewer are returned whole, lowercased. Longer ones
            // keep their case.
            if (correo[0].Length > 2)
            {
                var nubes = "*****";
                return correo[0].Substring(0, 2) + nubes + "@" + correo[1];
            }
            else
            {
                return email.ToLower();
            }
        }

        /// <summary>
        /// Se usa para 'mostrar' el número de celular que otorgo el usuario.
        /// toma los últimos cuatro números del número de celular:
        /// 1123456789 retorna -> 6789
        /// </summary>
        /// <param name="celular">Número de celular que el usuario ingreso</param>
        /// <returns>Cuatro últimos dígitos del número de celular del usuario</returns>
        public static string OfuscarCelular(string celular)
        {
            if (string.IsNullOrEmpty(celular))
            {
                return null;
            }

            // Requires at least 4 characters, or Substring throws ArgumentOutOfRangeException.
            return celular.Substring(celular.Length - 4);
        }

        /// <summary>
        /// Words are split on spaces and tabs. A word that is a CUIT or DNI after
        /// DocumentosHelper.Limpiar becomes documento in its cleaned form. All other words keep
        /// their original form and are joined by single spaces into razonSocial. A second document
        /// throws. Blank text leaves both empty.
        /// </summary>
        public static void ObtenerDatosDeString(string textoDeBusqueda, out string documento, out string razonSocial)
        {
            var documentoEncontrado = false;
            documento = string.Empty;
            razonSocial = string.Empty;
            var palabras = textoDeBusqueda.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < palabras.Length; i++)
            {
                var palabraOriginal = palabras[i];
                var palabra = DocumentosHelper.Limpiar(palabraOriginal);
                if (DocumentosHelper.EsCuit(palabra) || DocumentosHelper.EsDni(palabra))
                {
                    if (documentoEncontrado)
                    {
                        throw new LocalizadorException("Se encontró mas de un documento en el texto ingresado");
                    }

                    documento = palabra;
                    documentoEncontrado = true;
                }
                else
                {
                    razonSocial = $"{razonSocial} {palabraOriginal}";
                }

                // Removes the leading space left by the first append.
                razonSocial = razonSocial.Trim();
            }
        }

        /// <summary>
        /// Encripta un texto plano.
        /// </summary>
        /// <param name="texto">Texto a encriptar</param>
        public static string EncriptarTexto(string texto)
        {
            // Hex of the UTF-8 bytes with the first byte's two digits moved to the end: "ab" gives
            // "6162", then "6261". Empty text throws on Substring.
            string hexadecimal = BitConverter.ToString(Encoding.UTF8.GetBytes(texto)).Replace("-", "");
            string primerosDigitos = hexadecimal.Substring(0, 2);

            return hexadecimal.Substring(2, hexadecimal.Length - 2) + primerosDigitos;
        }


        /// <summary>
        /// Letters, accented vowels, ñ, apostrophes and whitespace. No digits.
        /// </summary>
        public static Regex regexSoloLetras = new Regex(@"^[a-záéíóúñ'`´\s]+$", RegexOptions.IgnoreCase);
        public static Regex regexSoloNumeros = new Regex(@"^[0-9]+$");
        /// <summary>
        /// 8 to 12 characters from letters, digits, ñ and the listed symbols.
        /// </summary>
        public static Regex regexAlfaNumericos = new Regex(@"^[a-z0-9!ñ#$%&’()*+,\-./]{8,12}$", RegexOptions.IgnoreCase);
    }
}
