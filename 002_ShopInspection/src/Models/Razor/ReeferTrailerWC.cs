/*
 * Builds the work-card view of a reefer trailer. The constructor first copies the current
 * inspection's additional items that belong to this trailer number. It then fills a label-to-value
 * map from the trailer and the shared operations data, and emits one label/value pair for each
 * entry of the label array, in that array's order. Finally it groups the tires by axle through the
 * base class. It reads global current-inspection state, so that state must be loaded before
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ShopInspection.Models.Units;

namespace ShopInspection.Models.Razor
{
    public class ReeferTrailerWC:UnitBaseWC
    {
        #region Socal

        public string EngineHours;
        public string AnnualDue;

     

        #endregion


        /// <summary>
        /// Excluded from JSON. Fixes the display order, and every entry must be a key of the map
        /// built in the constructor, or the lookup below throws KeyNotFoundException.
        /// </summary>
        [JsonIgnore]
        public string[] ReeferTrailerLabels = 
        {
            @"INSPECTOR NAME",
            @"REEFER A SERVICE DUE",
            @"ENGINE HOURS",
            @"TRAILER SERVICE DUE",
            @"DRIVER NAME",
            @"ANNUAL DUE",
            @"CELL #",
            @"WORK PENDINGS",
            @"RO'S SINCE LAST PM",
            @"PM'S DUE"
            
        };
     

        public ReeferTrailerWC(ShopInspection.Models.Units.Trailer trailer)
        {
            AdditionalIssues.Clear();
            foreach (var item in Globals.Constants.CurrentInspection.Inspections.AdditionalItems)
            {
                if(item.UnitNumber == trailer.TrailerNumber)
                    this.AdditionalIssues.Add(item);
            }
            

            this.UnitNumber = trailer.TrailerNumber;
            OperationDataModel operationDataModel = Globals.Constants.CurrentInspection.OperationsData;

            // Operations data may be missing; driver name and cell then show empty strings instead
            // of throwing.
            var di = new Dictionary<string, string>()
            {
                {@"INSPECTOR NAME", Globals.Constants.USERNAME},
                {@"REEFER A SERVICE DUE", reeferAServiceDue(trailer)},
                { @"ENGINE HOURS" ,trailer.ReeferHours.ToString()},
                {@"TRAILER SERVICE DUE", Globals.Functions.UI.GetServicesDueDisplayString(trailer.ServicesDue)},
                {@"DRIVER NAME", operationDataModel != null ? operationDataModel.DriverName : ""},
                { @"ANNUAL DUE" ,trailer.AnnualDue},
                {@"CELL #", operationDataModel != null ? operationDataModel.DriverPhone : ""},
                { @"WORK PENDINGS" ,trailer.WorkPendings.ToString()},
                { @"RO'S SINCE LAST PM" ,trailer.OTRRoCountSinceLastPM.ToString() },
                { @"PM'S DUE" ,trailer.Services.Count.ToString()},

            };



            foreach (var str in ReeferTrailerLabels)
            {
                InformationItems.Add(new InformationItem { Label = str, Value = di[str] });
            }
            
            // False keeps the axles in sorted ascending order, because the zero-axle shift applies
            // only to trucks.
            this.SetTires(trailer.Tires,false);
        }

        /// <summary>
        /// Returns "Yes" when any service's combined text contains the phrase, matched
        /// case-sensitively, and "No" otherwise; a trailer with no services stays "No".
        /// </summary>
        string reeferAServiceDue(ShopInspection.Models.Units.Trailer trailer)
        {
            string res = "No";
            foreach (var item in trailer.Services)
            {
                if (item.CombinedString.Contains("Reefer A Service"))
                {
                    res = "Yes";
                }
            }

            return res;
        }
    }
}
