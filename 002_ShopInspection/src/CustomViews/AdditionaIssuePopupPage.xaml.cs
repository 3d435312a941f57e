/*
 * Shows a popup form for recording a new additional inspection issue, or editing one passed in,
 * with a unit, a system code, an assembly code, comments and photos. Outside TEST_MODE,
 * OnAppearing fetches the system codes, and choosing a system code fetches that system's assembly
 * codes. When editing, the stored codes are preselected, and FirstSetLock stops that after the
 * first assembly fetch. The camera button either takes a photo or, in selection mode, deletes the
 * selected photos. Save copies the chosen codes onto the view model's item, hands it to the
 * current inspection and closes through Cancel_Clicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ShopInspection.Globals.Constants;
using ShopInspection.Globals.Functions;

using Newtonsoft.Json;
using Plugin.Media;

using ShopInspection.Globals;
using ShopInspection.Models.DamageModels;
using ShopInspection.Models.InspectionItems;

using TordeRa;

namespace ShopInspection.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionalIssuePopupPage : PopupPage
    {
        /// <summary>
        /// Serves as the binding context and holds the code lists, images, comments and the item
        /// being built.
        /// </summary>
        private AdditionalIssuePopupPageViewModel viewModel;

        /// <summary>
        /// Holds the item being edited. It is null after the parameterless constructor, and the
        /// preselection and OnAppearing checks test for that.
        /// </summary>
        private InspectionAdditionalItem mItem;

        /// <summary>
        /// Set true after the first assembly code fetch. From then on, neither picker is
        /// preselected from mItem, so later fetches or reappearing won't override what the user
        /// picked.
        /// </summary>
        private bool FirstSetLock = false;

        #region Initialization

        public AdditionalIssuePopupPage() {
            viewModel = new AdditionalIssuePopupPageViewModel(this);
            BindingContext = viewModel;
            //Initializes testing data if TEST_MODE is true
            if (TEST_MODE) { setTestingData(); }
            // Any test data is set before InitializeComponent, so the pickers bind to lists that
            // are already filled.
            InitializeComponent();
            //If there is only one unit number available set it to the default value
            if (viewModel.Units != null && viewModel.Units.Count == 1)
            {
                // If Units holds exactly one entry, it becomes the default. With zero or several
                // entries, the unit is left for the user to choose.
                viewModel.UnitNumber = viewModel.Units[0];
            }
        }

        public AdditionalIssuePopupPage(InspectionAdditionalItem item)
        {
            // The item is also kept in mItem, so OnAppearing can copy its comments, unit and
            // images into the view model.
            viewModel = new AdditionalIssuePopupPageViewModel(item , this);
            BindingContext = viewModel;
            mItem = item;
            InitializeComponent();
        }

        #endregion

        #region API


        private async void PullSystemCodes()
        {
            // The response is deserialized into a new collection that replaces the bound list. If
            // deserialization yields null, the preselection block below is skipped.
            string data = await API.GetRequestAsync(API.GET_SYSTEM_COMPONENT_CODES , this);
            viewModel.SystemCodes = JsonConvert.DeserializeObject<ObservableCollection<ComponentCode>>(data);
        
        
            //Sets the default system code picker index if this is a edit of a existing additional item
            if (!FirstSetLock && viewModel.SystemCodes != null && mItem != null && SystemCodePicker != null && !String.IsNullOrEmpty(mItem.SystemCode))
            {
                // Takes the first entry whose Code matches the stored code. Setting SelectedIndex
                // raises SelectedIndexChanged, which fetches the matching assembly codes. If
                // nothing matches, the picker stays unselected.
                for (int i = 0; i < viewModel.SystemCodes.Count; i++)
                {
                    if (viewModel.SystemCodes[i].Code == mItem.SystemCode)
                    {
                        SystemCodePicker.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        ///  Sets up fake data to test with if TEST_MODE is true
        /// </summary>
        private void setTestingData()
        {
            // Used only in TEST_MODE. SystemCodePicker_SelectedIndexChanged returns early in that
            // mode, so these assembly codes are never replaced by a fetch.
            viewModel.SystemCodes = new ObservableCollection<ComponentCode>{
                new ComponentCode() { Code = "101" , Description = "TEST 1" },
                new ComponentCode() { Code = "202" , Description = "TEST 2" },
                new ComponentCode() { Code = "303" , Description = "TEST 3" }
            };
            viewModel.AssemblyCodes = new ObservableCollection<ComponentCode>
            {
                new ComponentCode() { Code = "401" , Description = "TEST 4" },
                new ComponentCode() { Code = "501" , Description = "TEST 5" },
                new ComponentCode() { Code = "603" , Description = "TEST 6" }
            };
        }

        //Pulls in system codes that represent the major systems/parts of the item in question
        protected override void OnAppearing() {
            base.OnAppearing();
            // PullSystemCodes isn't awaited, so the item's fields below are copied before the
            // codes arrive.
            if (!TEST_MODE) { PullSystemCodes(); }
            if (mItem != null) {
                viewModel.Comments = mItem.Comments;
                viewModel.UnitNumber = mItem.UnitNumber;
                // A null image list is swapped for an empty one, so the image loops below and in
                // the photo handlers have a collection to walk.
                viewModel.Images = mItem.Images != null ? mItem.Images : new ObservableCollection<DamageImage>();

                // Each image's Index is then renumbered to match its position in the list.
                viewModel.ResetImagesSources();
                UpdateImagesIndex();
            }
        }





        //--------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------
        // FORM EVENTS
        private async void CommentsEntry_Completed(object sender, EventArgs e)
        {
        }

        protected override bool OnBackButtonPressed() {
            // While photos are being selected, the first back press only leaves selection mode.
            // Returning true consumes the press.
            if(viewModel.InSelectionMode)
            {
                ExitSelectMode();
                return true;
            }

            // The popup closes only if every required field is filled. Otherwise true is returned
            // and the popup stays open.
            if(FormValid())
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                HandleInvalidForm();
                return true;
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Here the return value says whether to close, so false, unlike in
            // OnBackButtonPressed, keeps the popup open.
            if(viewModel.InSelectionMode)
            {
                ExitSelectMode();
                return false;   
            }
            if (FormValid())
            {
                return base.OnBackgroundClicked();
            }
            else
            {
                HandleInvalidForm();
                return false;
            }
        }
        //--------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------

        internal void ExitSelectMode()
        {
            // Restores the normal state: nav bar colour, no selected photos, an editable form, and
            // the camera button's own label in place of its delete role.
            Utils.CorrectNavBarColor(this);
            viewModel.InSelectionMode = false;
            foreach (var item in viewModel.Images)
            {
                item.Selected = false;
            }
            viewModel.READ_ONLY = false;
            PhotoButton.Text = "Take Photo";
        }



        //Used to check the state of the form and returns true if no issues are found and returns false otherwise
        private bool FormValid()
        {
            // Needs all three picker selections and a comment. A comment of only spaces still
            // passes, since only null or empty text fails.
            return UnitPicker.SelectedItem != null && SystemCodePicker.SelectedItem != null && AssemblyCodePicker.SelectedItem != null && !String.IsNullOrEmpty(CommentsEntry.Text);
        }

        private void HandleInvalidForm()
        {
        }

        [Obsolete]
        private void Save_Clicked(object sender, EventArgs e)
        {
            if (FormValid()) 
            {
                //Gets the selected system component code
                ComponentCode system = (ComponentCode)SystemCodePicker.SelectedItem;
                //Gets the selected assembly component code
                ComponentCode assembly = (ComponentCode)AssemblyCodePicker.SelectedItem;


                // FormValid has already checked that both selections are non-null, so this guard
                // repeats that check after the casts.
                if(system != null && assembly != null)
                {
                    viewModel.InspectionItem.SystemComponentCode = system;
                    viewModel.InspectionItem.SystemCode = system.Code;

                    viewModel.InspectionItem.AssemblyComponentCode = assembly;
                    viewModel.InspectionItem.AssemblyCode = assembly.Code;
                }
                Constants.CurrentInspection.AddAdditionalIssue(viewModel.InspectionItem);

                // Closing is reused from Cancel_Clicked. If selection mode were still on, that
                // call would only leave selection mode and the popup would stay open.
                Cancel_Clicked(sender, e);
            }
            else
            {
                HandleInvalidForm();
            }
        }

        [Obsolete]
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            if(viewModel.InSelectionMode)
            {
                ExitSelectMode();
                return;
            }
            PopupNavigation.RemovePageAsync(this);
        }

        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            if (viewModel.InSelectionMode) {
                // Walks backwards so RemoveAt doesn't shift items not yet visited. For example,
                // with [A,B,C] and A and B selected, i=2 keeps C, i=1 removes B and i=0 removes A,
                // leaving [C]. C is then renumbered to index 0.
                for (int i = viewModel.Images.Count - 1; i >= 0; i--)
                {
                    if(viewModel.Images[i].Selected) 
                    {
                        viewModel.Images.RemoveAt(i);
                    }
                }
                UpdateImagesIndex();
                ExitSelectMode();
            } else {
                await CrossMedia.Current.Initialize();
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", "No camera available.", DISPLAY_ALERT_OK_BUTTON_TEXT);
                    return;
                }


                // The timestamp goes down to milliseconds, so two photos taken in the same second
                // still get different file names.
                var myfilename = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff") + ".jpg";


                // The small photo size and a compression quality of 10 keep the base64 text stored
                // with the image short.
                var file = await CrossMedia.Current.TakePhotoAsync(
                new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "ShopInspection",
                    Name = myfilename,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    CompressionQuality = 10   //1 - 100 with 100 being highest qulaity photo. 
                });

                if(file != null) {

                    // The photo is read once into memory to build the base64 string. The image
                    // source below instead reopens the file whenever it needs a stream.
                    string imageCode = "";
                    using MemoryStream mstr = new MemoryStream();
                    using (var photoStream = file.GetStream())
                        photoStream.CopyTo(mstr);
                    imageCode = Convert.ToBase64String(mstr.ToArray());

                    DamageImage nImage = new DamageImage(ImageSource.FromStream(() =>
                    {
                        return file.GetStream();
                    }) , file.Path , imageCode , viewModel.Images.Count);
                    viewModel.Images.Add(nImage);  

                    // Assigns the same collection object, so later removals from viewModel.Images
                    // also appear on the item.
                    viewModel.InspectionItem.Images = viewModel.Images;
                    viewModel.PhotoListHeight = 0;
                }
            }

          
        }

        /// <summary>
        /// Keeps each image's Index equal to its list position after images are removed or loaded.
        /// </summary>
        private void UpdateImagesIndex()
        {
            for (int i = 0; i < viewModel.Images.Count; i++)
            {
                viewModel.Images[i].Index = i;
            }
        }

        private void OnItemTapped(object sender , ItemTappedEventArgs e)
        {
            // Leaves the event alone when the event args are null.
            if (e == null) return; // has been set to null, do not 'process' tapped event
            // The item is read before the row is deselected, so the row doesn't stay highlighted
            // and the same photo can be tapped again. Outside selection mode the tap has no
            // further effect.
            var tappedImage = ((ListView)sender).SelectedItem as DamageImage;
            ((ListView)sender).SelectedItem = null; // de-select the row
            
            if (viewModel.InSelectionMode)
            {
                tappedImage.Selected = !tappedImage.Selected;
            }
        }

        private  async void SystemCodePicker_SelectedIndexChanged(object sender , EventArgs e)
        {
            // In TEST_MODE the assembly codes come from setTestingData, so no fetch is made.
            if (TEST_MODE) { return; }

            Picker picker = (Picker)sender;

            // SelectedIndex is -1 when nothing is chosen. The count check keeps the index inside a
            // list that may have just been replaced.
            if (viewModel != null && picker != null && picker.SelectedIndex >= 0 && viewModel.SystemCodes.Count > picker.SelectedIndex)
            {
                // Each system code change replaces the whole assembly list, so any earlier
                // assembly selection is dropped.
                string data = await API.GetRequestAsync(API.GET_ASSMEBLY_COMPONENT_CODES(viewModel.SystemCodes[picker.SelectedIndex].Code) , this);
                viewModel.AssemblyCodes = JsonConvert.DeserializeObject<ObservableCollection<ComponentCode>>(data);



                //Sets the default assembly code picker index if this is a edit of a existing additional item
                if (!FirstSetLock && viewModel.AssemblyCodes != null && mItem != null && AssemblyCodePicker != null && !String.IsNullOrEmpty(mItem.AssemblyCode))
                {
                    // First match wins. If the stored assembly code isn't in the list, the picker
                    // stays unselected.
                    for (int i = 0; i < viewModel.AssemblyCodes.Count; i++)
                    {
                        if (viewModel.AssemblyCodes[i].Code == mItem.AssemblyCode)
                        {
                            AssemblyCodePicker.SelectedIndex = i;
                            break;
                        }
                    }
                }

                // Set after the first successful index change whether or not a match was found, so
                // preselection happens at most once per page.
                FirstSetLock = true;
            }

        }
    }
}
