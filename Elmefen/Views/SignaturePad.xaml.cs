/*
 * Page code-behind that, whenever the page appears, passes its XAML signature control to the bound
 * view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SignaturePad.Forms;
using Elmefen.ViewModels;

namespace Elmefen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePad : ContentPage
    {
        public SignaturePad()
        {
            InitializeComponent();
        }
        /// <summary>
        /// BindingContext must already be a SignaturePadViewModel by the time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            (this.BindingContext as SignaturePadViewModel).SignaturePads = signature;
            base.OnAppearing();
        }
    }
}
