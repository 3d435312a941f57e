/*
 * Pairs a code with its description. Combined joins them for display, e.g. Code "A1" and
 * Description "Brakes" give "A1 - Brakes".
 */
using TordeRa;
using Newtonsoft.Json;

namespace ShopInspection.Models.InspectionItems
{
    public class ComponentCode : BaseModel
    {
        public string Code { get; set; }
        public string Description { get; set; }
        [JsonIgnore]
        public string Combined {
            get => $"{Code} - {Description}"; 
        } 
    }
}
