/*
 * Builds the review screen's display state from the shared current inspection held in Constants.
 * It joins trailer numbers, per-side damage initials and the labels of failed inspection items
 * into comma-separated strings, each paired with a visibility flag. The work card checkboxes write
 * through to the truck and trailers of that shared inspection. Each checkbox change recomputes the
 * submit button label, which also depends on the manual printing and read-only settings.
 * UpdateViewModel assigns Inspection before running the other update steps, because the trailer
 * and inspection-item steps read it.
 */
using ShopInspection.Enums;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using ShopInspection.Models.DamageModels;
using ShopInspection.Models.InspectionItems;
using ShopInspection.Models.InspectionModels;
using System;
using System.Collections.ObjectModel;

namespace ShopInspection.Review
{
    public class ReviewViewModel : ViewModelBase
    {
        private InspectionModel _inspection;
        public InspectionModel Inspection { get => _inspection; set { _inspection = value; OnPropertyChanged(nameof(Inspection)); } }

        private string _trailersDisplay;
        public string TrailersDisplay { get => _trailersDisplay; set { _trailersDisplay = value; OnPropertyChanged(nameof(TrailersDisplay)); } }

        private string _submitButtonText;
        public string SubmitButtonText { get => _submitButtonText; set { _submitButtonText = value; OnPropertyChanged(nameof(SubmitButtonText)); } }

        private string _damagesDisplay;
        public string DamagesDisplay { get => _damagesDisplay; set { _damagesDisplay = value; OnPropertyChanged(nameof(DamagesDisplay)); } }

        private string _inspectionsDisplay;
        public string InspectionsDisplay { get => _inspectionsDisplay; set { _inspectionsDisplay = value; OnPropertyChanged(nameof(InspectionsDisplay)); } }

        private bool _workCardTruckChecked;
        /// <summary>
        /// Setting this also stores the flag on the current inspection's truck, when both exist.
        /// The backing field is assigned before UpdatePrintAndSubmit so that AnyUnitChecked sees
        /// the new value.
        /// </summary>
        public bool WorkCardTruckChecked
        {
            get => _workCardTruckChecked;
            set
            {
                _workCardTruckChecked = value;
                if (Constants.CurrentInspection != null && Constants.CurrentInspection.Truck != null)
                    Constants.CurrentInspection.Truck.ReviewWorkCardChecked = value;
                UpdatePrintAndSubmit();
                OnPropertyChanged(nameof(WorkCardTruckChecked));
            }
        }
        private bool _workCardTrailer1Checked;
        /// <summary>
        /// Writes through to the first trailer only when at least one trailer exists. Otherwise
        /// only the local flag changes, though it still counts toward AnyUnitChecked.
        /// </summary>
        public bool WorkCardTrailer1Checked
        {
            get => _workCardTrailer1Checked;
            set
            {
                _workCardTrailer1Checked = value;
                if (Constants.CurrentInspection != null && Constants.CurrentInspection.Trailers != null && Constants.CurrentInspection.Trailers.Count > 0)
                    Constants.CurrentInspection.Trailers[0].ReviewWorkCardChecked = value;
                UpdatePrintAndSubmit();
                OnPropertyChanged(nameof(WorkCardTrailer1Checked));
            }
        }
        private bool _workCardTrailer2Checked;
        /// <summary>
        /// Same write-through as the first trailer, but for index 1, and only when two or more
        /// trailers exist.
        /// </summary>
        public bool WorkCardTrailer2Checked
        {
            get => _workCardTrailer2Checked;
            set
            {
                _workCardTrailer2Checked = value;
                if (Constants.CurrentInspection != null && Constants.CurrentInspection.Trailers != null && Constants.CurrentInspection.Trailers.Count > 1)
                    Constants.CurrentInspection.Trailers[1].ReviewWorkCardChecked = value;
                UpdatePrintAndSubmit();
                OnPropertyChanged(nameof(WorkCardTrailer2Checked));
            }
        }
        private bool _workCardTrailer3Checked;
        /// <summary>
        /// Uses index 2, guarded by a count above 2, so only the first three trailers get a
        /// checkbox.
        /// </summary>
        public bool WorkCardTrailer3Checked
        {
            get => _workCardTrailer3Checked;
            set
            {
                _workCardTrailer3Checked = value;
                if (Constants.CurrentInspection != null && Constants.CurrentInspection.Trailers != null && Constants.CurrentInspection.Trailers.Count > 2)
                    Constants.CurrentInspection.Trailers[2].ReviewWorkCardChecked = value;
                UpdatePrintAndSubmit();
                OnPropertyChanged(nameof(WorkCardTrailer3Checked));
            }
        }

        bool _showTrailers;
        public bool ShowTrailers { get => _showTrailers; set { _showTrailers = value; OnPropertyChanged(nameof(ShowTrailers)); } }

        bool _showDamages;
        public bool ShowDamages { get => _showDamages; set { _showDamages = value; OnPropertyChanged(nameof(ShowDamages)); } }

        bool _showInspections;
        public bool ShowInspections { get => _showInspections; set { _showInspections = value; OnPropertyChanged(nameof(ShowInspections)); } }

        bool _manualPrinting;
        public bool ManualPrinting { get => _manualPrinting; set { _manualPrinting = value; OnPropertyChanged(nameof(ManualPrinting)); } }

        bool _printOnlyOption;
        public bool PrintOnlyOption { get => _printOnlyOption; set { _printOnlyOption = value; OnPropertyChanged(nameof(PrintOnlyOption)); } }

        /// <summary>
        /// Construction fills every display property at once. Constants.CurrentInspection must
        /// already be set, because UpdateTruck and UpdateInspectionItems dereference Inspection
        /// without a null check.
        /// </summary>
        public ReviewViewModel()
        {
            UpdateViewModel();
        }

        /// <summary>
        /// Can be called again to refresh the screen after the current inspection changes. The
        /// first assignment re-points Inspection at the shared instance.
        /// </summary>
        internal void UpdateViewModel()
        {
            Inspection = Constants.CurrentInspection;
            UpdateTruck();
            UpdateDamages();
            UpdateInspectionItems();
            UpdatePrintAndSubmit();
        }

        void UpdateInspectionItems()
        {
            // Only items whose IsGood is false are collected; null items are skipped.
            var items = Inspection.Inspections.GetAllInspectionItems();
            ObservableCollection<InspectionItem> failedItems = new ObservableCollection<InspectionItem>();
            foreach (InspectionItem item in items)
            {
                if (item != null && item.IsGood == false)
                {
                    failedItems.Add(item);
                }
            }

            // failedItems is never null here, so this flag reduces to whether any item failed.
            ShowInspections = failedItems != null && failedItems.Count > 0;
            if (ShowInspections)
            {
                InspectionsDisplay = String.Empty;
                foreach (var item in failedItems)
                {
                    if (item != null)
                        InspectionsDisplay += $"{item.Label}, ";
                }
                // Drops the trailing ", " separator. For example, "Brakes, Lights, " becomes
                // "Brakes, Lights". Every item in failedItems is non-null, so at least one entry
                // was appended.
                InspectionsDisplay = InspectionsDisplay.Substring(0, InspectionsDisplay.Length - 2);
            }
        }

        void UpdateDamages()
        {
            // Visibility is decided from the list for TruckSide.All, while the text is assembled
            // from four separate per-side queries.
            ObservableCollection<DamageItem> damages = Damage.GetDamageListBySide(TruckSide.All);
            ShowDamages = damages != null && damages.Count > 0;
            if (ShowDamages)
            {
                DamagesDisplay = String.Empty;
                // Initials are listed in a fixed order: front, rear, driver, then passenger. Each
                // side's initials come from GetDamageInitials for that side.
                foreach (var d in Damage.GetDamageListBySide(TruckSide.Front))
                {
                    DamagesDisplay += $"{d.GetDamageInitials(TruckSide.Front)}, ";
                }
                foreach (var d in Damage.GetDamageListBySide(TruckSide.Rear))
                {
                    DamagesDisplay += $"{d.GetDamageInitials(TruckSide.Rear)}, ";
                }
                foreach (var d in Damage.GetDamageListBySide(TruckSide.Driver))
                {
                    DamagesDisplay += $"{d.GetDamageInitials(TruckSide.Driver)}, ";
                }
                foreach (var d in Damage.GetDamageListBySide(TruckSide.Passenger))
                {
                    DamagesDisplay += $"{d.GetDamageInitials(TruckSide.Passenger)}, ";
                }
                // Removes the final ", " left by the last appended entry.
                DamagesDisplay = DamagesDisplay.Substring(0, DamagesDisplay.Length - 2);
            }
        }

        void UpdateTruck()
        {
            // A null trailer list and an empty one are treated alike and both hide the trailer
            // section. TrailersDisplay then keeps its previous value.
            ShowTrailers = Inspection.Trailers != null && Inspection.Trailers.Count > 0;
            if (ShowTrailers)
            {
                TrailersDisplay = String.Empty;
                foreach (var t in Inspection.Trailers)
                {
                    TrailersDisplay += $"{t.TrailerNumber}, ";
                }
                // Trims the separator after the last number. For example, trailers 101 and 202
                // give "101, 202, ", which becomes "101, 202".
                TrailersDisplay = TrailersDisplay.Substring(0, TrailersDisplay.Length - 2);
            }
        }

        void UpdatePrintAndSubmit()
        {
            ManualPrinting = Constants.MANUAL_PRINTING_ENABLED;
            // The print-only choice is offered only when manual printing is also enabled.
            PrintOnlyOption = Constants.PRINT_ONLY_OPTION && ManualPrinting;
            // READ_ONLY takes priority over every checkbox. Otherwise "Print and Submit" needs
            // manual printing plus at least one checked unit. For example, with manual printing on
            // and only trailer 2 checked, the label is "Print and Submit"; unchecking it falls
            // back to "Submit".
            if (READ_ONLY)
            {
                SubmitButtonText = "Print";
            }
            else if (AnyUnitChecked() && Constants.MANUAL_PRINTING_ENABLED)
            {
                SubmitButtonText = "Print and Submit";
            }
            else
            {
                SubmitButtonText = "Submit";
            }
        }

        /// <summary>
        /// Reads the local checkbox flags rather than the inspection model, so a checked trailer
        /// slot with no matching trailer still counts.
        /// </summary>
        private bool AnyUnitChecked()
        {
            return WorkCardTruckChecked || WorkCardTrailer1Checked || WorkCardTrailer2Checked || WorkCardTrailer3Checked;
        }
    }
}
