/*
 * Xamarin.Forms page that builds its XAML layout and exposes a settable Staff object.
 */
namespace Elmefen.Views
{
	using Xamarin.Forms;
	
	public partial class NewStaffPage : ContentPage
	{
		public NewStaffPage()
		{
			// Creates the XAML-declared controls, which stay unset until this call runs.
			this.InitializeComponent();
		}
		
		public Models.Staff Staff { get; set; }
		
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
	}
}
