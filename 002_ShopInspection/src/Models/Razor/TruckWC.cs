/*
 * Builds the work-card view of a truck from the current global inspection. It gathers the truck's
 * additional issues and splits the inspection checklist into two halves for display. It then
 * builds a label-to-value map from the truck and the shared operations data, and emits label/value
 * pairs in the order of the label array. Tires are grouped by axle through the base class, with
 * the truck-specific zero-axle shift. A null truck leaves every collection empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using ShopInspection.Globals.Functions;
using ShopInspection.Models.InspectionItems;
using ShopInspection.Models.Units;

namespace ShopInspection.Models.Razor
{
    public class TruckWC:UnitBaseWC
    {
        #region Social
        public string SecurityCode;

        /// <summary>
        /// After construction this holds only the first half of the checklist; the rest moves to
        /// the second-half collection.
        /// </summary>
        public ObservableCollection<InspectionItem> InspectionItems =
            new ObservableCollection<InspectionItem>();

        public ObservableCollection<InspectionItem> InspectionItemsSecondHalf =
            new ObservableCollection<InspectionItem>();

        #endregion


        [JsonIgnore]
        public string[] TruckLabels = 
        {
            @"INSPECTOR NAME",
            @"MILES",
            @"DRIVER NAME",
            @"MAKE",
            @"ENGINE SN",
            @"CELL #",
            @"MODEL",
            @"WORK PENDINGS",
            @"DRIVER MANAGER",
            @"VIN",
            @"RO'S SINCE LAST PM",
            @"DRIVER HOURS REMAINING",
            @"IN SERVICE DATE",
            @"AGE",
            @"TRUCK STATUS",
            @"PM'S DUE",
            @"SERVICE DUE"
        };
        public TruckWC(ShopInspection.Models.Units.Truck truck)
        {
            if (truck != null)
            {
                SecurityCode = string.IsNullOrEmpty(truck.SecurityCode) ? "" : truck.SecurityCode;
                UnitNumber = truck.UnitNumber;
                AdditionalIssues.Clear();
                foreach (var item in Globals.Constants.CurrentInspection.Inspections.AdditionalItems)
                {
                    if(item.UnitNumber == truck.UnitNumber)
                        AdditionalIssues.Add(item);
                }
                InspectionItems = Globals.Constants.CurrentInspection.Inspections.GetAllInspectionItems();
                var count = InspectionItems.Count;
                // Moves items from the middle onward. With 5 items, count/2 is 2 and the loop runs
                // 3 times, each time taking whatever now sits at index 2. The first half keeps 2
                // items and the second gets 3, so an odd count puts the extra item in the second
                // half.
                for (int i = count/2; i <count; i++)
                {
                    InspectionItemsSecondHalf.Add(InspectionItems[count/2]);
                    InspectionItems.RemoveAt(count/2);

                }

                OperationDataModel operationDataModel = Globals.Constants.CurrentInspection.OperationsData;

                // The initializer throws on a duplicate key, and values such as make or VIN may be
                // null and pass through as they are. Driver hours use at most one decimal, so 7.5
                // shows "7.5 hr(s)" and 8.0 shows "8 hr(s)".
                var di = new Dictionary<string, string>()
                {
                    {@"INSPECTOR NAME", Globals.Constants.USERNAME},
                    {@"MILES", truck.OdometerEntry.ToString()},
                    {@"DRIVER NAME", operationDataModel != null ? operationDataModel.DriverName : ""},
                    {@"MAKE", truck.Make},
                    {@"ENGINE SN", truck.EngineSerialNum},
                    {@"CELL #", operationDataModel != null ? operationDataModel.DriverPhone : ""},
                    {@"MODEL", truck.Model},
                    { @"WORK PENDINGS" ,truck.WorkPendings.ToString()},
                    {@"DRIVER MANAGER", operationDataModel != null ? operationDataModel.DriverManager : ""},
                    {@"VIN", truck.VIN},
                    {@"RO'S SINCE LAST PM", truck.OTRRoCountSinceLastPM.ToString()},
                    {@"DRIVER HOURS REMAINING", operationDataModel != null  ? operationDataModel.DriverHoursRemaining.ToString("0.#")+ " hr(s)" : ""},
                    {@"IN SERVICE DATE", Globals.Functions.General.DateTimeParseSafe(truck.InService).ToShortDateString()},
                    {@"AGE", truck.Age},
                    {@"TRUCK STATUS", truck.Status},
                    { @"PM'S DUE" ,truckPmsDue(truck)},
                    {@"SERVICE DUE", UI.GetServicesDueDisplayString(truck.ServicesDue)},
                };



                foreach (var str in TruckLabels)
                {
                    // Each label must exist in the map, or the indexer throws.
                    InformationItems.Add(new InformationItem { Label = str, Value = di[str] });
                }

                SetTires(truck.Tires, true);
            }
        }
        /// <summary>
        /// Reports "1" when the truck's service has a non-empty due type and "0" otherwise, unlike
        /// the reefer card, which counts all services.
        /// </summary>
        string truckPmsDue(ShopInspection.Models.Units.Truck truck)
        {
            if (truck.Service == null || String.IsNullOrEmpty(truck.Service.DueType))
                return "0";
            else
                return "1";

        }
    }
}
