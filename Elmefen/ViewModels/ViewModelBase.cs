/*
 * Gives every view model a title, a busy flag, an Id and the navigation service that Prism
 * injects. It also gives the data store, which is resolved through DependencyService on each read
 * of Bill.
 */
using Elmefen.Models;
using Elmefen.Services;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Elmefen.ViewModels
{
    public class ViewModelBase : BindableBase, INavigatedAware
    {
        private string _title;
        private bool _isBusy;

        protected INavigationService NavigationService { get; private set; }

        public string Title { get => _title; set => SetProperty(ref _title, value); }

        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }

        public int Id { get; set; }

        public IDataStore<BillReceipt> Bill => DependencyService.Get<IDataStore<BillReceipt>>();

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        /// <summary>
        /// Does nothing by default; a view model overrides it to act on its navigation parameters.
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }
    }
}
