/*
 * Collects the work cards to print for the current inspection. Field initializers capture the
 * global inspection and image strings. The constructor then builds a truck card and one card for
 * each trailer, but only for units whose review-work-card flag is set. Trailers go to the dry or
 * reefer list by line of business.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ShopInspection.Globals;
using ShopInspection.Models.Units;

namespace ShopInspection.Models.Razor
{
   public class WorkCardsModel
    {
        #region Unit Items
        public TruckWC Truck;
        public string Date;
        public ObservableCollection<DryTrailerWC> DryTrailers = new ObservableCollection<DryTrailerWC>();
        public ObservableCollection<ReeferTrailerWC> ReeferTrailers = new ObservableCollection<ReeferTrailerWC>();
        #endregion

        #region Images

        public List<string> INSPECTIONS_LIST = Constants.INSPECTIONS_LIST;
        public string HeaderImagebase64 = ImageStrings.HEADER;
        public string TruckBackPageBase64 = ImageStrings.TRUCK_BACK;
        public string DryBackPageBase64 = ImageStringDry.DRY_BACK;
        public string ReeferBackPageBase64 = ImageStringsReefer.REEFER_BACK;

        #endregion
        
        #region Settings 
        
        #region Inspection Items
        public ShopInspection.Models.InspectionModels.InspectionModel CurrentInspection = Globals.Constants.CurrentInspection;
        #endregion
        
        #endregion
        
        
        public WorkCardsModel()
        {
            // Formatted with the current culture's short date pattern.
            Date = DateTime.Today.ToShortDateString();
            
            
            if (CurrentInspection.Truck!=null &&  CurrentInspection.Truck.ReviewWorkCardChecked)
            {
                SetTruck(CurrentInspection.Truck);
            }

            if (CurrentInspection.Trailers != null)
            {
                foreach (var trailer in CurrentInspection.Trailers)
                {
                    if(trailer.ReviewWorkCardChecked)
                        Addtrailer(trailer);
                }
            }

        }

        /// <summary>
        /// True when no unit was flagged, so there is nothing to render.
        /// </summary>
        public bool IsEmpty()
        {
            return Truck == null && DryTrailers.Count == 0 && ReeferTrailers.Count == 0;
        }
        /// <summary>
        /// Replaces any earlier truck card. A null truck still yields a non-null card with empty
        /// lists, which makes the model non-empty.
        /// </summary>
        public void SetTruck(Truck truck)
        {
             Truck = new TruckWC(truck);
        }

        public void Addtrailer(Trailer trailer)
        {
            // The comparison is case-insensitive through ToLower, and any value other than "dry"
            // yields a reefer card.
            if(trailer.LineOfBusiness.ToLower() == "dry")
                DryTrailers.Add(new DryTrailerWC(trailer));
            else
                ReeferTrailers.Add(new ReeferTrailerWC(trailer));
        }
    }
}
