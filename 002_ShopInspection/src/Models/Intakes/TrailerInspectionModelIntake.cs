using ShopInspection.Models.Units;

namespace ShopInspection.Models.Intakes
{
    public class TrailerInspectionModelIntake
    {
        /// <summary>
        /// Must be non-null, with Tires set, before TransferIntake reads it.
        /// </summary>
        public Trailer Trailer;
    }
}
