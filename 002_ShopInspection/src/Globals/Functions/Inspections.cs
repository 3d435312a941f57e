/*
 * Keeps a list of inspections in app preferences as one JSON string under
 * Constants.SHOP_INSPECTION_DATA_KEY, and moves Constants.CurrentInspection in and out of that
 * list. Every write first reads the list through GetSavedCurrentInspectionData, which leaves out
 * entries past the day limit. It then changes that list and writes the whole list back, so expired
 * entries leave storage whenever anything is saved or removed. Entries are matched by start time
 * and username, not by reference. Submission prep stamps the current inspection and saves it, and
 * a failed submission clears the stamp and the work card data and saves again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using ShopInspection.Models.InspectionModels;
using ShopInspection.Models.Razor;
using Xamarin.Essentials;

namespace ShopInspection.Globals.Functions
{
    public static class Inspections
    {
        //Saves the current inspection into the list of saved inspections, replacing its older copy.
        public static void SaveCurrentInspectionData()
        {
            // An inspection with no truck VIN and no trailers is never stored. The same check
            // covers a null CurrentInspection, so the code below can use it freely.
            if (!IsInspectionPreExisting())
            {
                return;
            }

            var inspections = GetSavedCurrentInspectionData();
            var saved = FindInspection(inspections, Constants.CurrentInspection);
            if (saved == null)
            {
                // A new inspection goes to index 0. The stored order is not relied on, because
                // every read sorts again by InspectionDateTime.
                inspections.Insert(0, Constants.CurrentInspection);
            }
            else
            {
                // Replacing in place keeps one entry per start time and username pair instead of
                // adding a duplicate.
                inspections[inspections.IndexOf(saved)] = Constants.CurrentInspection;
            }

            General.SerializeObjectAndSetPreferences(inspections, Constants.SHOP_INSPECTION_DATA_KEY);
        }

        //Returns the saved inspections, newest first, without the ones older than OLD_INSPECTION_DAY_LIMIT days.
        public static ObservableCollection<InspectionModel> GetSavedCurrentInspectionData()
        {
            var inspections = new ObservableCollection<InspectionModel>();
            var json = Preferences.Get(Constants.SHOP_INSPECTION_DATA_KEY, "");
            if (!string.IsNullOrEmpty(json))
            {
                var saved = JsonConvert.DeserializeObject<ObservableCollection<InspectionModel>>(json);
                foreach (var inspection in saved.OrderByDescending(i => i.InspectionDateTime))
                {
                    // Example: if the limit were 30, an inspection started 30.5 days ago has
                    // TotalDays 30.5 and is left out, while one started exactly 30.0 days ago is
                    // kept.
                    if ((DateTime.Now - inspection.InspectionDateTime).TotalDays <= Constants.OLD_INSPECTION_DAY_LIMIT)
                    {
                        inspections.Add(inspection);
                    }
                }
            }

            return inspections;
        }

        public static void RemoveInspection(InspectionModel model)
        {
            var inspections = GetSavedCurrentInspectionData();
            var saved = FindInspection(inspections, model);
            if (saved != null)
            {
                // The list written back is the filtered one, so a removal also purges expired
                // entries from storage.
                inspections.Remove(saved);
                General.SerializeObjectAndSetPreferences(inspections, Constants.SHOP_INSPECTION_DATA_KEY);
            }
        }

        //True when the current inspection already holds unit data that a new pull would overwrite.
        public static bool IsInspectionPreExisting()
        {
            var inspection = Constants.CurrentInspection;
            // A truck without a VIN and a null or empty trailer list both count as no unit data.
            return inspection != null && ((inspection.Truck != null && !string.IsNullOrEmpty(inspection.Truck.VIN)) || (inspection.Trailers != null && inspection.Trailers.Count > 0));
        }

        public static void PrepInspectionModelForSubmission()
        {
            // The stamp is set before the save below, so the stored copy carries it.
            Constants.CurrentInspection.InspectionSubmissionDateTime = DateTime.Now;

            var workCards = new WorkCardsModel();
            if (!workCards.IsEmpty())
            {
                // Work card text is only generated when WorkCardsModel reports data; otherwise
                // WorkCardData keeps whatever it held before.
                Constants.CurrentInspection.WorkCardData = new WorkCardTemplate { Model = workCards }.GenerateString();
            }

            // The save passes through the same unit data check, so an inspection without units is
            // stamped in memory but not stored.
            SaveCurrentInspectionData();
        }

        public static void ResetInspectionModelAfterFailedSubmission()
        {
            // Puts the submission time back to default(DateTime), undoing what
            // PrepInspectionModelForSubmission set, before the corrected copy is saved.
            Constants.CurrentInspection.InspectionSubmissionDateTime = default(DateTime);
            Constants.CurrentInspection.WorkCardData = null;

            SaveCurrentInspectionData();
        }

        //An inspection is known by its start time and its inspector.
        private static InspectionModel FindInspection(ObservableCollection<InspectionModel> inspections, InspectionModel model)
        {
            // Both fields must match exactly, so two inspections by the same user with the same
            // start time are treated as one.
            return inspections.FirstOrDefault(i => i.InspectionDateTime == model.InspectionDateTime && i.Username == model.Username);
        }
    }
}
