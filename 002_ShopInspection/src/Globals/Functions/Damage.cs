/*
 * Looks up damage marks in the current inspection by truck side and quadrant. GetDamageListBySide
 * is the source for every other lookup here. For a single side it returns the inspection's own
 * collection, so changes to that collection change the inspection. For TruckSide.All it returns a
 * new combined copy. Each lookup reads Constants.CurrentInspection, which must be set first.
 */
using ShopInspection.Enums;
using ShopInspection.Models.DamageModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ShopInspection.Globals.Functions
{
    public static class Damage
    {
        //checks to see if there is existing damage added to this quadrant
        public static bool NewDamage(int quad, TruckSide side)
        {
            var list = GetDamageListBySide(side);

            foreach (DamageItem dmg in list)
            {
                if (dmg.Quadrant == quad)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same search as NewDamage, but returns the first item with a matching quadrant, or null
        /// when there is none.
        /// </summary>
        public static DamageItem GetDamage(int quad, TruckSide side)
        {
            var list = GetDamageListBySide(side);

            foreach (DamageItem dmg in list)
            {
                if (dmg.Quadrant == quad)
                {
                    return dmg;
                }
            }

            return null;
        }

        /// <summary>
        /// Null Damages, or a side value with no matching case, gives a new empty collection. The
        /// All case copies items in driver, passenger, front, rear order.
        /// </summary>
        public static ObservableCollection<DamageItem> GetDamageListBySide(TruckSide side)
        {
            ObservableCollection<DamageItem> dmgs = new ObservableCollection<DamageItem>();

            if (Constants.CurrentInspection.Damages != null)
            {
                switch (side)
                {
                    case TruckSide.Front:
                        dmgs = Constants.CurrentInspection.Damages.Front;
                        break;
                    case TruckSide.Rear:
                        dmgs = Constants.CurrentInspection.Damages.Rear;
                        break;
                    case TruckSide.Passenger:
                        dmgs = Constants.CurrentInspection.Damages.Passenger;
                        break;
                    case TruckSide.Driver:
                        dmgs = Constants.CurrentInspection.Damages.Driver;
                        break;
                    case TruckSide.All:
                        List<DamageItem> dmgList = new List<DamageItem>();
                        dmgList.AddRange( Constants.CurrentInspection.Damages.Driver );
                        dmgList.AddRange(Constants.CurrentInspection.Damages.Passenger);
                        dmgList.AddRange(Constants.CurrentInspection.Damages.Front );
                        dmgList.AddRange(Constants.CurrentInspection.Damages.Rear);
                        dmgs = new ObservableCollection<DamageItem>();
                        dmgList.ForEach(dg => dmgs.Add(dg));
                        break;
                }
            }
             return dmgs;
        }

        /// <summary>
        /// Outside trailer-only mode it returns the side's list exactly as GetDamageListBySide
        /// gives it. In trailer-only mode it returns a new empty collection.
        /// </summary>
        public static ObservableCollection<DamageItem> GetDamageListBySideByClaimNumber(TruckSide side, string claimNumber)
        {
            ObservableCollection<DamageItem> dmgs = GetDamageListBySide(side);
            ObservableCollection<DamageItem> damageItems = new ObservableCollection<DamageItem>();
            if (!Constants.TRAILER_ONLY)
            {
                foreach (var di in dmgs)
                {
                    damageItems.Add(di);
                }
                if (dmgs != null)
                    return dmgs;
            }
            return damageItems;
        }

        /// <summary>
        /// Builds a new Image on each call, since a Xamarin.Forms view can sit in only one layout
        /// at a time.
        /// </summary>
        public static Image GetDamageMarkImage()
        {
            Image mark = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "Mark.png",
                Margin = new Thickness(16),
                Scale = 3
            };
            return mark;
        }
    }
}
