/*
 * Unit tests of the helpers behind the app's forms: CUIT and document handling, the input regexes,
 * the splitting of search text, and the encryption round trip. They call static helpers directly;
 * they do not derive from PruebaApp, so no server or phone is started.
 */
using System.Text.RegularExpressions;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.Tests;

// The rules that the jobs rest on: documents and CUITs, the input regexes, the search text and the payload encryption.
public class ReglasTests
{
    [Fact]
    public void CuitConDigitoVerificadorYPrefijo()
    {
        // The check digit agrees with the usual mod-11 weights 5,4,3,2,7,6,5,4,3,2: over
        // 2,0,1,2,3,4,5,6,7,8 the sum is 148, 148 mod 11 is 5, and 11−5 gives 6.
        var cuit = DocumentosHelper.CalcularCuit("12345678", PrefijoCuit.Masculino);
        Assert.Equal("20123456786", cuit);
        Assert.True(DocumentosHelper.CuitEsValido(cuit));
        // A wrong check digit fails, and so does an unknown prefix (21) even when the check digit
        // is unchanged.
        Assert.False(DocumentosHelper.CuitEsValido("20123456785"));
        Assert.False(DocumentosHelper.CuitEsValido("21123456786"));
        Assert.Equal(12345678, DocumentosHelper.ObtenerDni(cuit));
        // Both personal prefixes are returned, 20 before 27. For 27 the weighted sum is 176, which
        // is 0 mod 11, hence the final digit 0.
        Assert.Equal(new[] { "20123456786", "27123456780" }, DocumentosHelper.ObtenerCuit("12345678"));
        Assert.True(DocumentosHelper.EsDeEmpresa("30712345671"));
        // Assert.Throws requires exactly Exception, not a subclass, so an unknown prefix must
        // throw the base type.
        Assert.Throws<Exception>(() => DocumentosHelper.ObtenerPrefijoCuit("99123456789"));
    }

    [Fact]
    public void FormatosDeDocumento()
    {
        Assert.Equal("1.234.567", DocumentosHelper.Formatear("1234567"));
        Assert.Equal("12.345", DocumentosHelper.Formatear("12345"));
        // Eleven digits are read as a CUIT and get dashes (prefix, document, check digit); shorter
        // inputs get dots every three digits from the right.
        Assert.Equal("20-12345678-6", DocumentosHelper.Formatear("20123456786"));
        Assert.Equal("12345", DocumentosHelper.Limpiar(" 0012.345 "));
        // FormatearDni takes a CUIT and formats the eight document digits between its prefix and
        // its check digit.
        Assert.Equal("12.345.678", Normalizaciones.FormatearDni("20123456786"));
        Assert.Equal("Juan Carlos Perez", Normalizaciones.FormatearNombreCompleto("JUAN carlos", "pEREZ"));
        // The first two characters of the local part are kept and the rest is masked; "usuario"
        // gives 5 asterisks.
        Assert.Equal("us*****@dominio.example", Normalizaciones.OfuscarEmail("usuario@dominio.example"));
        Assert.Equal("6789", Normalizaciones.OfuscarCelular("1123456789"));
    }

    [Fact]
    public void ExpresionesDeEntrada()
    {
        Assert.Matches(Normalizaciones.regexSoloLetras, "María José O'Neil");
        Assert.DoesNotMatch(Normalizaciones.regexSoloLetras, "Juan2");
        Assert.Matches(Normalizaciones.regexSoloNumeros, "1123456789");
        Assert.DoesNotMatch(Normalizaciones.regexSoloNumeros, "11-2345");
        Assert.Matches(Normalizaciones.regexAlfaNumericos, "Clave1234");
        // "Clave1234" (9 characters) passes, while 6 and 17 characters fail, which fits the
        // 8-to-12 password rule.
        Assert.DoesNotMatch(Normalizaciones.regexAlfaNumericos, "corta1");
        Assert.DoesNotMatch(Normalizaciones.regexAlfaNumericos, "demasiadolarga123");
    }

    [Fact]
    public void TextoDeBusquedaDelLocalizador()
    {
        // The token with dots becomes the document, without its dots. The remaining words, joined
        // by single spaces, become the company name; two numeric tokens throw
        // LocalizadorException.
        Normalizaciones.ObtenerDatosDeString("Perez 12.345.678 juan", out var documento, out var razonSocial);
        Assert.Equal("12345678", documento);
        Assert.Equal("Perez juan", razonSocial);
        Assert.Throws<LocalizadorException>(() => Normalizaciones.ObtenerDatosDeString("12345678 20123456786", out _, out _));
    }

    [Fact]
    public void CifradoIdaYVuelta()
    {
        // The text includes non-ASCII characters, so the round trip also checks how they are
        // encoded.
        var texto = "{\"Documento\":\"12345678\",\"Clave\":\"ñandú\"}";
        var cifrado = Criptografia.Encriptar(texto);
        Assert.NotEqual(texto, cifrado);
        Assert.Equal(texto, Criptografia.Desencriptar(cifrado));
    }
}
