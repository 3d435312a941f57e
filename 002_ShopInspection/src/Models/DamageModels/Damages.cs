/*
 * Groups one inspection's damage items by vehicle side, each side in its own observable
 * collection, together with the related claims. It also offers lookups over the claims' numbers.
 */
using ShopInspection.Enums;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using System.Collections.ObjectModel;

namespace ShopInspection.Models.DamageModels
{
    public class Damages: BaseModel
    {
        public ObservableCollection<DamageItem> Front = new ObservableCollection<DamageItem>();
        public ObservableCollection<DamageItem> Rear = new ObservableCollection<DamageItem>();
        public ObservableCollection<DamageItem> Driver = new ObservableCollection<DamageItem>();
        public ObservableCollection<DamageItem> Passenger = new ObservableCollection<DamageItem>();
        public ObservableCollection<Claim> Claims = new ObservableCollection<Claim>();

        /// <summary>
        /// Collects claim numbers in Claims order, skipping null or empty ones.
        /// </summary>
        internal ObservableCollection<string> GetUniqueClaimNumbers()
        {
            ObservableCollection<string> strs = new ObservableCollection<string>();

            foreach (var cl in Claims)
            {
                if (!string.IsNullOrEmpty(cl.claimNumber))
                    strs.Add(cl.claimNumber);
            }

            return strs;
        }

        /// <summary>
        /// Returns the first claim whose number equals the given one by ordinal string comparison.
        /// Returns null when none matches, including when Claims is empty.
        /// </summary>
        internal Claim GetClaimByNumber(string selectedClaimNumber)
        {
            Claim claim = null;
            foreach (var cl in Claims)
            {
                if(cl.claimNumber == selectedClaimNumber)
                {
                    claim = cl;
                    break;
                }
            }

            return claim;
        }
    }
}
