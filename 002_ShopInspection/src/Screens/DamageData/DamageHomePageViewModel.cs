/*
 * Backs a page that shows, for one selected claim in the current inspection, a damage summary and
 * a damage count for each of four truck sides. Choosing a claim number looks up its Claim and then
 * refreshes the eight display strings. Each of those string setters ignores the value it is given
 * and rebuilds its text from the damage list for its side and the selected claim number. The four
 * per-side clear flags feed one global flag in Constants that reports whether every side is clear.
 */
using TordeRa;
using ShopInspection.Globals;
using ShopInspection.Models;
using ShopInspection.Models.DamageModels;
using ShopInspection.Enums;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using ShopInspection.Globals.Functions;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace ShopInspection.DamageData
{
    public class DamageHomePageViewModel : ViewModelBase
    {
        
        /// <summary>
        /// Backing field for the claim number that all eight summary and count setters read when
        /// they query the damage list.
        /// </summary>
        private string selectedClaimNumber;
        public string SelectedClaimNumber {
            get { return selectedClaimNumber; }
            set
            {
                // The field must be set before the refresh below, because every summary and count
                // setter reads SelectedClaimNumber to pick its damage list.
                selectedClaimNumber = value;
                // Resolves the number against the damages of the inspection held in
                // Constants.CurrentInspection, so Claim follows the selection.
                Claim = Constants.CurrentInspection.Damages.GetClaimByNumber(selectedClaimNumber);
                // Rebuilds all per-side texts for the newly chosen claim.
                UpdateDamageSummaries();
                OnPropertyChanged();
            }
        }

        private bool frontClear;
        public bool FrontClear
        {
            get { return frontClear; }
            set {frontClear = value;
                CheckForAllClear();

            }
        }

        /// <summary>
        /// Together with frontClear these form the four inputs to CheckForAllClear, and each setter
        /// recomputes the combined flag.
        /// </summary>
        private bool backClear, driverClear, passengerClear;
        public bool BackClear { get { return backClear; } set { backClear = value; CheckForAllClear(); } }
        public bool DriverClear { get { return driverClear; } set { driverClear = value; CheckForAllClear(); } }
        public bool PassengerClear { get { return passengerClear; } set { passengerClear = value; CheckForAllClear(); } }

        private  Claim claim;
        public  Claim Claim
        {
            get { return claim; }
            set
            {
                claim = value;
                OnPropertyChanged();
            }
        }


        private void CheckForAllClear()
        {
            // Constants.AllDamagesDone becomes true only when all four sides are marked clear, and
            // it drops back to false as soon as any one is unset.
            Constants.AllDamagesDone = FrontClear && BackClear && DriverClear && PassengerClear;
        }

        /// <summary>
        /// HasClaims and HasNoClaims share this one field, so setting either one also changes the
        /// value the other returns.
        /// </summary>
        private  bool hasClaims = false;
        public  bool HasClaims
        {
            get { return hasClaims; }
            set
            {
                hasClaims = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each assignment triggers a setter that discards the assigned text and recomputes its own
        /// value from the damage data, so the literal only serves to fire those setters.
        /// </summary>
        internal  void UpdateDamageSummaries()
        {
            FrontDamageSummary = "Update yourself";
            RearDamageSummary = "Update yourself";
            DriverDamageSummary = "Update yourself";
            PassengerDamageSummary = "Update yourself";
            FrontDamageCountText = "Update yourself";
            RearDamageCountText = "Update yourself";
            PassengerDamageCountText = "Update yourself";
            DriverDamageCountText = "Update yourself";
        }

        /// <summary>
        /// Inverse view of hasClaims; setting it to true stores false in the shared field.
        /// </summary>
        public  bool HasNoClaims
        {
            get { return !hasClaims; }
            set
            {
                hasClaims = !value;
                OnPropertyChanged();
            }
        }

        private  string frontDamagesSummary;

        public  string FrontDamageSummary
        {
            get { return frontDamagesSummary; }
            set 
            {
                
                // Only uncleared items add to the text, so a side whose damages are all cleared
                // shows an empty summary.
                string summaries = "";
                foreach(DamageItem damaged in Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Front, SelectedClaimNumber))
                {
                    if (!damaged.DamageCleared)
                    {
                        // The heading is added only once, before the first uncleared item.
                        if (summaries == "")
                        {
                            summaries = "Damage in Section(s): ";
                        }
                        // Each entry is the side letter plus the item's quadrant, followed by a
                        // separator.
                        summaries += "F" + damaged.Quadrant + ", ";
                    }
                }
                if (summaries.Length > 0)
                {
                    // Drops the trailing ", " left by the loop. Example: uncleared front items in
                    // quadrants 1 and 3 give "Damage in Section(s): F1, F3, ", which is trimmed to
                    // "Damage in Section(s): F1, F3".
                    frontDamagesSummary = summaries.Substring(0, summaries.Length - 2);
                }
                else
                {
                    // An empty string means no uncleared damage was found on this side.
                    frontDamagesSummary = "";
                }
                OnPropertyChanged();
            }
        }

        private string rearDamagesSummary;

        /// <summary>
        /// Same rebuild as FrontDamageSummary for the rear side, using the prefix letter "R".
        /// </summary>
        public  string RearDamageSummary
        {
            get { return rearDamagesSummary; }
            set 
            {
                string summaries = "";
                foreach (DamageItem damaged in Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Rear, SelectedClaimNumber))
                {
                    if (!damaged.DamageCleared)
                    {
                        if (summaries == "")
                        {
                            summaries = "Damage in Section(s): ";
                        }
                        summaries += "R" + damaged.Quadrant + ", ";
                    }
                }
                if (summaries.Length > 0)
                {
                    rearDamagesSummary = summaries.Substring(0, summaries.Length - 2);
                }
                else
                {
                    rearDamagesSummary = "";
                }
                OnPropertyChanged();
            }
        }

        private string passengerDamagesSummary;

        /// <summary>
        /// Same rebuild for the passenger side, using the prefix letter "P".
        /// </summary>
        public string PassengerDamageSummary
        {
            get { return passengerDamagesSummary; }
            set
            {
                string summaries = "";
                foreach (DamageItem damaged in Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Passenger, SelectedClaimNumber))
                {
                    if (!damaged.DamageCleared)
                    {
                        if (summaries == "")
                        {
                            summaries = "Damage in Section(s): ";
                        }
                        summaries += "P" + damaged.Quadrant + ", ";
                    }
                }
                if (summaries.Length > 0)
                {
                    passengerDamagesSummary = summaries.Substring(0, summaries.Length - 2);
                }
                else
                {
                    passengerDamagesSummary = "";
                }
                OnPropertyChanged();
            }
        }
        private string driverDamagesSummary;

        /// <summary>
        /// Same rebuild for the driver side, using the prefix letter "D".
        /// </summary>
        public  string DriverDamageSummary
        {
            get { return driverDamagesSummary; }
            set 
            {
                string summaries = "";
                foreach (DamageItem damaged in Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Driver, SelectedClaimNumber))
                {
                    if (!damaged.DamageCleared)
                    {
                        if (summaries == "")
                        {
                            summaries = "Damage in Section(s): ";
                        }
                        summaries += "D" + damaged.Quadrant + ", ";
                        
                    }
     
                }
                if (summaries.Length > 0)
                {
                    driverDamagesSummary = summaries.Substring(0, summaries.Length - 2);
                }
                else
                {
                    driverDamagesSummary = "";
                }
                OnPropertyChanged();
            }
        }

        private string _frontDamageCountText;

        public string FrontDamageCountText
        {
            get {  return _frontDamageCountText; }
            set 
            {
                // Like the summary setters, this ignores the assigned value and reads the front
                // damage list for the selected claim.
                ObservableCollection<DamageItem> damages = Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Front, SelectedClaimNumber);
                int count = 0;
                // A null list counts as zero. The count includes cleared items, so it can be
                // larger than the number of sections listed in the summary.
                if (damages != null) { count = damages.Count; }
                // Example: three front items, one of them cleared, give "3 counts of Damage".
                _frontDamageCountText = count.ToString() + " counts of Damage";
                OnPropertyChanged();
            }
        }

        private string _rearDamageCountText;

        /// <summary>
        /// Same count logic as FrontDamageCountText, applied to the rear side.
        /// </summary>
        public  string RearDamageCountText
        {
            get {  return _rearDamageCountText; }
            set 
            {
                ObservableCollection<DamageItem> damages = Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Rear, SelectedClaimNumber);
                int count = 0;
                if (damages != null) { count = damages.Count; }
                _rearDamageCountText = count.ToString() + " counts of Damage";
                OnPropertyChanged();
            }
        }

        private string _driverDamageCountText;

        /// <summary>
        /// Same count logic as FrontDamageCountText, applied to the driver side.
        /// </summary>
        public  string DriverDamageCountText
        {
            get { return _driverDamageCountText; }
            set 
            {
                ObservableCollection<DamageItem> damages = Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Driver, SelectedClaimNumber);
                int count = 0;
                if (damages != null) { count = damages.Count; }
                _driverDamageCountText = count.ToString() + " counts of Damage";
                OnPropertyChanged();
            }
        }

        private string _passengerDamageCountText;

        /// <summary>
        /// Same count logic as FrontDamageCountText, applied to the passenger side.
        /// </summary>
        public string PassengerDamageCountText
        {
            get { return _passengerDamageCountText; }
            set 
            {
                ObservableCollection<DamageItem> damages = Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Passenger, SelectedClaimNumber);
                int count = 0;
                if (damages != null) { count = damages.Count; }
                _passengerDamageCountText = count.ToString() + " counts of Damage";
                OnPropertyChanged();
            }
        }
    }
}
