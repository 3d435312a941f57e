using ShopInspection.Models.DamageModels;
using ShopInspection.Models.Units;
using System.Collections.ObjectModel;

namespace ShopInspection.Models.Intakes
{
    /// <summary>
    /// Trailers is a field, not a property. TransferIntake accepts a null Truck or null Trailers
    /// here.
    /// </summary>
    public class InspectionModelIntake
    {
        public Truck Truck { get; set; }
        public ObservableCollection<Trailer> Trailers;
        public OperationDataModel OperationsData { get; set; }
        public Damages Damages { get; set; }
    }
}
