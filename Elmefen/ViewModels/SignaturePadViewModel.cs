/*
 * Reads the print choice when the page opens. On save it turns the drawn signature into PNG bytes
 * and then base64 text, and passes these back with GoBackAsync, so the calling page gets them in
 * its OnNavigatedTo. An empty pad only raises an alert.
 */
using Prism.Navigation;
using Prism.Services;
using SignaturePad.Forms;
using System;
using System.IO;
using Xamarin.Forms;

namespace Elmefen.ViewModels
{
    /// <summary>
    /// Takes the payer's or the staff's signature and goes back with "flag", "print" and "img" (the
    /// signature as base64).
    /// </summary>
    public class SignaturePadViewModel : ViewModelBase
    {
        private readonly IPageDialogService pageDialogService;
        private bool print;

        /// <summary>
        /// Set by the page's view; OnProceed uses it without a null check, so the view must assign
        /// it first.
        /// </summary>
        public SignaturePadView SignaturePads { get; set; }
        public Command SaveCommand { get; }

        public SignaturePadViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService)
        {
            this.pageDialogService = pageDialogService;
            SaveCommand = new Command(OnProceed);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            print = parameters.GetValue<bool>("print");
        }

        async void OnProceed()
        {
            var image = await SignaturePads.GetImageStreamAsync(SignatureImageFormat.Png);
            // A null stream means no signature image, so the page stays open.
            if (image == null)
            {
                await pageDialogService.DisplayAlertAsync("Alert", "Please sign before you proceed.", "Ok");
                return;
            }
            var bytes = new MemoryStream();
            image.CopyTo(bytes);
            NavigationParameters np = new NavigationParameters();
            np.Add("flag", true);
            np.Add("print", print);
            np.Add("img", Convert.ToBase64String(bytes.ToArray()));
            await NavigationService.GoBackAsync(np);
        }
    }
}
