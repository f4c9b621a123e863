/*
 * Lets a tab's view model react when its tab becomes active. Prism sets IsActive through
 * IActiveAware, and a change to true calls the OnTabSelected hook that subclasses override.
 */
using SelleLio.Helpers;
using SelleLio.Models;
using Prism;
using Prism.Navigation;
using Prism.Services;
using System;

namespace SelleLio.ViewModels
{
    public class BaseTabViewModel : BaseViewModel, IActiveAware
    {
        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // SetProperty runs this callback only when the value actually changes, so setting
                // true on an already active tab does not call OnTabSelected again.
                SetProperty(ref _isActive, value, () =>
                {
                    if (IsActive)
                    {
                        OnTabSelected();
                    }
                });
            }
        }
        public event EventHandler IsActiveChanged;
        
        public BaseTabViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger)
            : base(navigationService, dialogService, activityLogger)
        {
        }

        protected virtual void OnTabSelected()
        {
        }
        
    }
}
