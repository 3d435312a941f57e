/*
 * Builds the dry-trailer work card from a Trailer and the global inspection state. It gathers this
 * trailer's additional issues, fills labeled information rows and passes the tires to SetTires.
 * Rows follow the order of DryTrailerLabels, and their values come from a lookup built in the
 * constructor.
 */
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using ShopInspection.Models.Units;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ShopInspection.Models.Razor
{
    public class DryTrailerWC: UnitBaseWC
    {

        public String AnnualDue;

        /// <summary>
        /// JsonIgnore keeps the label list out of serialized cards. Every label here must be a key
        /// in the constructor's dictionary, or the lookup throws KeyNotFoundException.
        /// </summary>
        [JsonIgnore]
        public String[] DryTrailerLabels = { "INSPECTOR NAME", "SERVICE DUE", "DRIVER NAME", "ANNUAL DUE", "CELL #", "WORK PENDINGS", "RO'S SINCE LAST PM", "PM'S DUE" };

        public DryTrailerWC(Trailer trailer)
        {
            // Clearing first means the list holds only the items whose UnitNumber equals this
            // trailer's number, compared by exact string equality.
            this.AdditionalIssues.Clear();
            foreach (var item in Constants.CurrentInspection.Inspections.AdditionalItems)
            {
                if (item.UnitNumber == trailer.TrailerNumber)
                {
                    this.AdditionalIssues.Add(item);
                }
            }

            this.UnitNumber = trailer.TrailerNumber;
            OperationDataModel operationData = Constants.CurrentInspection.OperationsData;
            Dictionary<string, string> dictionary = new Dictionary<string, string>()
            {
                {"INSPECTOR NAME", Constants.USERNAME },
                 {"SERVICE DUE",Functions.UI.GetServicesDueDisplayString(trailer.ServicesDue) },
                {"DRIVER NAME",operationData!=null? operationData.DriverName:"" },
                {"ANNUAL DUE",trailer.AnnualDue },
                {"CELL #",operationData!=null? operationData.DriverPhone :"" },
                {"WORK PENDINGS",trailer.WorkPendings.ToString()},
                {"RO'S SINCE LAST PM",trailer.OTRRoCountSinceLastPM.ToString()},
                {"PM'S DUE",trailer.Services.Count.ToString() }
            };
            foreach (string item in DryTrailerLabels)
            {
                this.InformationItems.Add(new InformationItem()
                {
                    Label = item,
                    Value = dictionary[item]
                });
            }
            this.SetTires(trailer.Tires, false);
        }

    }
}
