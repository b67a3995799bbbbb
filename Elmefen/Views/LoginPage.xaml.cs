/*
 * Defines a Xamarin.Forms content page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elmefen.CustomRenderer;

namespace Elmefen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Builds the XAML-declared view tree; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
