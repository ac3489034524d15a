using System;
using System.Linq;
using TalsaVan.Mobile.App.ViewModels.Cuenta;
using TalsaVan.Mobile.App.Utils;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class DesafioEscaneoDniPage : MasterContentPage
{
    bool escaneado = false;

    public DesafioEscaneoDniPage(DesafioEscaneoDniViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;

        // Only PDF417 is decoded, the format read from the identity card.
        scanView.Options = new ZXing.Net.Maui.BarcodeReaderOptions
        {
            Formats = ZXing.Net.Maui.BarcodeFormat.Pdf417,
            AutoRotate = false,
            TryHarder = true
        };

        vm.Iniciar();
    }

    private void scanView_BarcodesDetected(object sender, ZXing.Net.Maui.BarcodeDetectionEventArgs e)
    {
        // BarcodesDetected can fire repeatedly while the camera keeps detecting; the flag lets
        // only the first reading through, so the page validates once. A reading that could not
        // be validated resets it, so the next one is tried.
        if (escaneado)
            return;

        escaneado = true;

        var barcode = e.Results.FirstOrDefault();

        // The detection event may arrive off the UI thread, so validation is dispatched there.
        Dispatcher.Dispatch(async () =>
        {
            try
            {
                await this.GetBindingContextViewModel<DesafioEscaneoDniViewModel>().ValidarDni(barcode.Value);
            }
            catch (Exception)
            {
                escaneado = false;
            }
        });
    }
}
