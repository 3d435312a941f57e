/*
 * Backs an inspection screen, keeping its state in the shared Constants.CurrentInspection rather
 * than in its own fields. The constructor loads every inspection item into Inspections for
 * binding. A long press switches the page into selection mode, animating the enclosing navigation
 * bar's colour and turning the add-issue button into a delete button. SaveToInspectionObject
 * writes an edited item back onto the matching named property of the current inspection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using ShopInspection.Models;
using ShopInspection.Globals;
using ShopInspection.Models.InspectionItems;

namespace ShopInspection.Inspections
{
    public class InspectionsViewModel : ViewModelBase
    {

        /// <summary>
        /// Needed by the long-press handler to reach the navigation bar and to find the named
        /// controls on the page.
        /// </summary>
        InspectionsPage page;
        private ObservableCollection<InspectionItem> _inspections = new ObservableCollection<InspectionItem>();
        public Command LongPressedLabel { get; set; }
        private ObservableCollection<InspectionAdditionalItem> _additionalIssues = new ObservableCollection<InspectionAdditionalItem>();
        /// <summary>
        /// Only set to true in this class, so the long-press effects run only on the first long
        /// press.
        /// </summary>
        public bool InSelectionMode;
        /// <summary>
        /// Reads and writes the current inspection's notes directly, so edits land on the shared
        /// inspection object at once.
        /// </summary>
        public string Notes
        {
            get { return Constants.CurrentInspection.InspectionNotes; }
            set { Constants.CurrentInspection.InspectionNotes = value; OnPropertyChanged("Notes"); }

        }
        public InspectionsViewModel(InspectionsPage page)
        {
            this.page = page;
            LongPressedLabel = new Command(LongPressHandleAction);
            Inspections = Constants.CurrentInspection.Inspections.GetAllInspectionItems();
            
        }

        /// <summary>
        /// Has no effect while already in selection mode.
        /// </summary>
        void LongPressHandleAction(object obj)
        {
            if(!InSelectionMode)
            {
                InSelectionMode = true;
                // Assumes the page sits two levels below a NavigationPage; any other hosting makes
                // this cast throw.
                NavigationPage nav = (NavigationPage)page.Parent.Parent;

                Animation baseAnimation = new Animation();

                Animation animationColorChange = new Animation((v) => {

                    // v runs from 0 to 1 with cubic-out easing, blending the bar from RGB(176, 0,
                    // 34) to RGB(96, 88, 101).
                    nav.BarBackgroundColor = TordeRa.Utils.ColorFromTo(Color.FromRgb(176, 0, 34), Color.FromRgb(96, 88, 101), v);
                }, 0, 1, Easing.CubicOut);

                baseAnimation.Add(0, 1, animationColorChange);
                // Runs for 500 ms with a 16 ms frame interval, owned by the navigation page under
                // this animation name.
                baseAnimation.Commit(nav, "NavigationColorCHnage", 16, 500, Easing.Linear);
                READ_ONLY = true;
                
                ((ListView)page.FindByName("AdditionalIssuesList")).IsEnabled=true;
                // The same button is reused for deletion, so its label changes to show the new
                // action.
                var button = (Button)page.FindByName("AddIssueButton");
                button.IsEnabled = true;
                button.Text = "Delete Issue(s)";
               
            }
        }

        public ObservableCollection<InspectionItem> Inspections
        {
            get { return _inspections; }
            set { _inspections = value; OnPropertyChanged("Inspections"); }
        }

        /// <summary>
        /// Assigning any value sets the backing field to the current inspection's AdditionalItems
        /// and raises the change notification.
        /// </summary>
        public ObservableCollection<InspectionAdditionalItem> AdditionalIssues
        {
            get { return _additionalIssues; }
            set { _additionalIssues = Constants.CurrentInspection.Inspections.AdditionalItems; OnPropertyChanged("AdditionalIssues"); }
        }
        public List<ImageSource> images = new List<ImageSource>();
        /// <summary>
        /// Builds a new array on each read: 12 names when the current inspection has a truck,
        /// otherwise 5.
        /// </summary>
        public string[] imageNames
        {

            get
            {
                if (Constants.CurrentInspection.Truck != null)
                {

                    return new string[]
                    {

                    "Mark.png",
                    "Horn.png",
                    "Windshield.jpg",
                    "FireOutter.png",
                    "mudflap.jpg",
                    "Mark.png",
                    "hazards.png",
                    "Mark.png",
                    "Mark.png",
                    "pigtail.jpg",
                    "TrailerBrakes.jpg",
                    "Tire.png"

                    };

                }
                else
                {

                    return new string[] 
                    {

                    "Mark.png",
                    "mudflap.jpg",
                    "hazards.png",
                    "TrailerBrakes.jpg",
                    "Tire.png"

                    };

                }
            }

        }

        /// <summary>
        /// Labels that match none of the 12 constants leave the inspection unchanged.
        /// </summary>
        public void SaveToInspectionObject(InspectionItem item)
        {


            // Labels are compared as case-sensitive strings, and the first matching constant
            // decides which property receives the item.
            if (item.Label == Constants.EXTERIOR_LIGHTS)
                Constants.CurrentInspection.Inspections.ExteriorLights = item;
            else if (item.Label == Constants.HORNS)
                Constants.CurrentInspection.Inspections.Horns = item;
            else if (item.Label == Constants.INTERIOR_CONDITION)
                Constants.CurrentInspection.Inspections.InteriorCondition = item;
            else if (item.Label == Constants.INTERIOR_LIGHTS)
                Constants.CurrentInspection.Inspections.InteriorLights = item;
            else if (item.Label == Constants.WARNING_LIGHTS)
                Constants.CurrentInspection.Inspections.WarningLights = item;
            else if (item.Label == Constants.FIRE_EXTINGUISHER)
                Constants.CurrentInspection.Inspections.FireExtinguisher = item;
            else if (item.Label == Constants.MUD_FLAPS)
                Constants.CurrentInspection.Inspections.MudFlaps = item;
            else if (item.Label == Constants.AIR_LINES_AND_PIGTAIL)
                Constants.CurrentInspection.Inspections.AirLinesPigrail = item;
            else if (item.Label == Constants.FLUIDS_AND_BELTS)
                Constants.CurrentInspection.Inspections.FluidAndBelts = item;
            else if (item.Label == Constants.SPARE_TIRE)
                Constants.CurrentInspection.Inspections.SpareTire = item;
            else if (item.Label == Constants.TRAILER_BRAKES)
                Constants.CurrentInspection.Inspections.TrailerBrakes = item;
            else if (item.Label == Constants.WINDSHIELD)
                Constants.CurrentInspection.Inspections.Windshield = item;
        }


    }
}
