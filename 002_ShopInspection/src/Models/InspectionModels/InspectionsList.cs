/*
 * Wraps a collection of inspections, which starts empty rather than null.
 */
using TordeRa;
using System.Collections.ObjectModel;

namespace ShopInspection.Models.InspectionModels
{
    public class InspectionList : BaseModel
    {
        public ObservableCollection<InspectionModel> Inspections = new ObservableCollection<InspectionModel>();
    }
}
