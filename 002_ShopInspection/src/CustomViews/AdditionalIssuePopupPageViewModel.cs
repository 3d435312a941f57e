/*
 * Backs a popup where the user records an additional inspection issue, copying each edited value
 * onto an InspectionAdditionalItem so that item holds the result. Either constructor sets that
 * item: one takes a caller-supplied item, the other creates an empty one. The UnitNumber, system
 * code, assembly code and Images setters write to it without a null check. Units is rebuilt from
 * the current inspection on every read. A long press on a label puts the popup into a selection
 * mode that recolours the navigation bar and turns the photo button into a delete button.
 */
using System;
using ShopInspection.Globals;
using System.Collections.ObjectModel;
using ShopInspection.Models.InspectionItems;
using Xamarin.Forms;
using ShopInspection.Models.Units;
using TordeRa;
using ShopInspection.Models.DamageModels;

namespace ShopInspection.CustomViews
{
    public class AdditionalIssuePopupPageViewModel : ViewModelBase
    {
        #region Vars

        /// <summary>
        /// The setters below write through to this item; only the Comments setter allows it to be
        /// null.
        /// </summary>
        InspectionAdditionalItem _inspectionItem;
        string _comments;
        string _unitNumber;
        string _selectedSystemCode;
        string _selectedAssemblyCode;
        ObservableCollection<DamageImage> _images = new ObservableCollection<DamageImage>();
        ObservableCollection<ComponentCode> _systemCodes = new ObservableCollection<ComponentCode>();
        ObservableCollection<ComponentCode> _assemblyCodes = new ObservableCollection<ComponentCode>();
        /// <summary>
        /// Height of one photo row, used by PhotoListHeight to size the list.
        /// </summary>
        public int PhotoListItemHeight = 80;
        int _photoListHeight;

        /// <summary>
        /// Set by the long-press handler so that later long presses do nothing; nothing in this
        /// class clears it.
        /// </summary>
        public bool InSelectionMode;
        AdditionalIssuePopupPage page;
        ObservableCollection<string> _units = new ObservableCollection<string>();
        #endregion

        #region Properties
        public Command LongPressedLabel { get; set; }
        public ObservableCollection<string> Units
        {
            // Builds a new collection on each read: the truck's unit number first when a truck is
            // set, then each trailer's number in order.
            get
            {
                _units = new ObservableCollection<string>();
                if (Constants.CurrentInspection.Truck != null)
                    _units.Add(Constants.CurrentInspection.Truck.UnitNumber);

                foreach (Trailer trailer in Constants.CurrentInspection.Trailers)
                {
                    _units.Add(trailer.TrailerNumber);
                }
                return _units;
            }
        }
        public string UnitNumber
        {
            get => _unitNumber;
            // Stores the value and copies it onto the item, so the item must already exist.
            set
            {
                _unitNumber = value;
                _inspectionItem.UnitNumber = _unitNumber;
                OnPropertyChanged();
            }
        }
        public string SelectedSystemCode
        {
            get => _selectedSystemCode;
            set
            {
                _selectedSystemCode = value;
                _inspectionItem.SystemCode = _selectedSystemCode;

                OnPropertyChanged();
            }
        }
        public string SelectedAssemblyCode
        {
            get => _selectedAssemblyCode;
            set
            {
                _selectedAssemblyCode = value;
                _inspectionItem.AssemblyCode = _selectedAssemblyCode;

                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Unlike the other setters, this one skips the item when it is null and only keeps the
        /// local value.
        /// </summary>
        public string Comments
        {
            get => _comments;
            set
            {
                _comments = value;

                if (_inspectionItem != null)
                {
                    _inspectionItem.Comments = _comments;
                }
                OnPropertyChanged();
            }
        }
        public ObservableCollection<DamageImage> Images
        {
            get => _images;
            set
            {
                _images = value;
                _inspectionItem.Images = _images;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<ComponentCode> SystemCodes
        {
            get => _systemCodes;
            set
            {
                _systemCodes = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<ComponentCode> AssemblyCodes
        {
            get => _assemblyCodes;
            set
            {
                _assemblyCodes = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Recreates each image's ImageSource from its stored file path.
        /// </summary>
        internal void ResetImagesSources()
        {
            foreach (DamageImage image in Images)
            {
                image.Image = ImageSource.FromFile(image.path);
            }
        }
        /// <summary>
        /// Contains the height of the Image list which is dynamically changed depending on the number of items in the list
        /// </summary>              
        public int PhotoListHeight
        {
            // Each row is PhotoListItemHeight tall, with 16 between rows and 16 more added. For
            // example, 3 images at 80 give 240 + 32 + 16 = 288. One image gives 96, which the
            // general formula also yields, and no images give 0.
            get
            {
                if (Images.Count == 1)
                {
                    return 16 + PhotoListItemHeight;
                }
                else if (Images.Count > 1)
                {
                    return (PhotoListItemHeight * Images.Count) + (16 * (Images.Count - 1)) + (16);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                _photoListHeight = value;
                OnPropertyChanged();
            }
        }
        public InspectionAdditionalItem InspectionItem
        {
            get => _inspectionItem;
            set => _inspectionItem = value;
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Edits an existing item; the setters will write into it.
        /// </summary>
        public AdditionalIssuePopupPageViewModel(InspectionAdditionalItem item, AdditionalIssuePopupPage page)
        {
            this.page = page;
            _inspectionItem = item;
            LongPressedLabel = new Command(LongPressHandleAction);
        }
        /// <summary>
        /// Starts from a new, empty item so the setters have a target.
        /// </summary>
        public AdditionalIssuePopupPageViewModel(AdditionalIssuePopupPage page)
        {
            this.page = page;

            LongPressedLabel = new Command(LongPressHandleAction);
            InspectionItem = new InspectionAdditionalItem();
        }
        #endregion
        /// <summary>
        /// Runs only on the first long press. It fades the navigation bar colour between two
        /// colours with a cubic ease-out, then enables the image list and relabels the photo button
        /// for deletion.
        /// </summary>
        void LongPressHandleAction(object obj)
        {
            if (!InSelectionMode)
            {
                InSelectionMode = true;
                // Assumes the popup's direct parent is a NavigationPage; any other parent makes
                // this cast throw.
                NavigationPage navigationPage = (NavigationPage)page.Parent;
                Animation parentAnimation = new Animation();
                Animation backgroundColorAnimation = new Animation((value) =>
                {
                    navigationPage.BarBackgroundColor = Utils.ColorFromTo(Color.FromRgb(176, 0, 34), Color.FromRgb(96, 88, 101), value);
                }, 0, 1, Easing.CubicOut);
                parentAnimation.Add(0, 1, backgroundColorAnimation);
                parentAnimation.Commit(navigationPage, "NavigationColorCHnage");
                this.READ_ONLY = true;
                ((ListView)page.FindByName("ImageList")).IsEnabled = true;
                // The button is found by its XAML name. A missing or renamed element yields null,
                // and the next line then throws.
                var deleteBtn = (Button)page.FindByName("PhotoButton");
                deleteBtn.IsEnabled = true;
                deleteBtn.Text = "Delete Photo(s)";
            }
        }
    }
}
