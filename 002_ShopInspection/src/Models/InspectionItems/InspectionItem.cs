/*
 * Holds one checklist entry: a display label (not serialized), a nullable pass flag (true, false
 * or null), comments, and whether it was fixed.
 */
using TordeRa;
using Newtonsoft.Json;

namespace ShopInspection.Models.InspectionItems
{
    public class InspectionItem: BaseModel
    {
        [JsonIgnore]
        public string Label;
        public bool? IsGood;
        public string Comments;
        public bool IsFixed;
    }
}
