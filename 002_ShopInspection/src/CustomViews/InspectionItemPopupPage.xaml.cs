/*
 * A popup page lets the user edit one inspection item's comments and fixed flag. The page wraps
 * the item in a view model and binds to it, and the view model writes every property change
 * straight onto that item, so closing the popup needs no separate save step.
 */
using ShopInspection.Globals;
using ShopInspection.Models.InspectionItems;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionItemPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        InspectionItemPopupPageViewModel viewModel = null;
        public InspectionItemPopupPage(Models.InspectionItems.InspectionItem item)
        {
            viewModel = new InspectionItemPopupPageViewModel(item);
            // The binding context is set before the XAML is loaded, so controls are bound to the
            // view model as soon as they are created.
            BindingContext = viewModel;
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focusing the comments entry when the popup shows lets the user start typing at once.
            CommentsEntry.Focus();
        }

        void CommentsEntry_Completed(object sender, System.EventArgs e)
        {
            // Finishing the comments entry closes the popup; the item already holds the edits
            // because the setters write through.
            Rg.Plugins.Popup.Services.PopupNavigation.RemovePageAsync(this);
        }

        public void HandleHereToggled(object sender, ToggledEventArgs e)
        {
        }
    }

    public class InspectionItemPopupPageViewModel : ViewModelBase
    {
        Models.InspectionItems.InspectionItem inspectionItem = null;
        public InspectionItemPopupPageViewModel(Models.InspectionItems.InspectionItem item)
        {
            inspectionItem = item;
            if (item != null)
            {
                // A null comment is replaced on the item itself with an empty string, so the bound
                // entry starts from text rather than null.
                if (item.Comments == null) { item.Comments = ""; }
                // Assigning through the properties rather than the fields also writes the same
                // values back to the item and raises change notifications.
                this.Comments = item.Comments;
                this.Fixed = item.IsFixed;
            }
        }
        string _comments = null;
        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                // Each new value is copied to the item immediately, so the item and the view model
                // never differ.
                inspectionItem.Comments = _comments;
                OnPropertyChanged(nameof(Comments));
            }
        }
        bool _fixed = false;
        public bool Fixed
        {
            get { return _fixed; }
            set
            {
                _fixed = value;
                inspectionItem.IsFixed = _fixed;
                OnPropertyChanged(nameof(Fixed));
            }
        }
    }
}
