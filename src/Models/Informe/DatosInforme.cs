namespace TalsaVan.Mobile.App.Models.Informe;

/// <summary>
/// The own summary report kept in the session (Sesion.Informe) until Vencimiento.
/// </summary>
public class DatosInforme
{
    public string Contenido { get; set; }

    public DateTime Vencimiento { get; set; }

    public bool Vencido => DateTime.Now > Vencimiento;
}
