/*
 * Shows a compiled XAML page that ignores the device back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmefen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage() : base()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }
    }
}
