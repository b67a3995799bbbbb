/*
 * Code-behind for a master-detail page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Elmefen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrismMasterDetailPage : MasterDetailPage
    {
        public PrismMasterDetailPage()
        {
            // Builds the page from its XAML, so named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
