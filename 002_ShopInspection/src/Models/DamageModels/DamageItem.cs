/*
 * A single damage mark on one side of the vehicle. It carries a grid position, comments, photos,
 * claim details and existing/cleared flags, and builds a short label from the side and quadrant.
 */
using System.Collections.ObjectModel;
using ShopInspection.Globals;

namespace ShopInspection.Models.DamageModels
{
    public class DamageItem: BaseModel
    {
        public string Comments;
        public ObservableCollection<DamageImage> Images = new ObservableCollection<DamageImage>();
        public int Row;
        public int Col;
        public int Quadrant;

        public string ClaimNumber;
        public bool ExistingDamage;
        public bool DamageCleared;

        /// <summary>
        /// Prefixes the quadrant with the side's letter; for example, Rear with Quadrant 3 gives
        /// "R3". TruckSide.All or any other side gives "No Side 3".
        /// </summary>
        public string GetDamageInitials(Enums.TruckSide side)
        {
            string abr;
            switch (side)
            {
                case Enums.TruckSide.Front:
                    abr = "F" + Quadrant;
                    break;
                case Enums.TruckSide.Rear:
                    abr = "R" + Quadrant;
                    break;
                case Enums.TruckSide.Passenger:
                    abr = "P" + Quadrant;
                    break;
                case Enums.TruckSide.Driver:
                    abr = "D" + Quadrant;
                    break;
                default:
                    abr = "No Side " + Quadrant;
                    break;
            }

            return abr;
        }
    }
}
