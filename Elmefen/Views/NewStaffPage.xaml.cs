namespace Elmefen.Views
{
	using System.CodeDom.Compiler;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using global::SignaturePad.Forms;
	using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
	using System.Xml.Schema;
	
	public partial class NewStaffPage : global::Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// InitializeComponent must run first; it builds the XAML controls and bindings this page
		/// relies on.
		/// </summary>
		public NewStaffPage()
		{
			this.InitializeComponent();
		}
		
		/// <summary>
		/// XAML bindings resolve Staff through BindingContext, not this property, unless the page
		/// is its own context.
		/// </summary>
		public Models.Staff  Staff { get; set; }
		
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
	}
}
