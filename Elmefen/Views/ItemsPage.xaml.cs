/*
 * Xamarin.Forms page that builds its XAML layout, picks up its view model from the binding
 * context, and blocks the hardware back button.
 */
using Elmefen.ViewModels;
using Xamarin.Forms;

namespace Elmefen.Views
{
    public partial class ItemsPage : ContentPage
    {
        ItemsViewModel _viewModel;

        public ItemsPage()
        {
            InitializeComponent();

            // Stays null if the XAML set no ItemsViewModel as binding context.
            _viewModel = BindingContext as ItemsViewModel;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {

            // True marks the press as handled, so the page is not popped.
            return true;
        }
    }
}
