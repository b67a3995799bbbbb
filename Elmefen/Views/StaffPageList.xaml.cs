/*
 * Xamarin.Forms page that builds its XAML-defined layout, keeps the view model the XAML sets as
 * binding context, and stops the back button from leaving the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elmefen.ViewModels;
using Elmefen.Models;

namespace Elmefen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StaffPageList : ContentPage
    {
        StaffPageListViewModel _viewModel;


        public StaffPageList()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which sets the binding context; the as-cast leaves
            // this null if the context is another type.
            _viewModel = BindingContext as StaffPageListViewModel;
        }

        

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so Xamarin.Forms does not navigate back.
            return true;
        }
    }
}
