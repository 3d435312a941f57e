/*
 * Describes a truck PM service and builds one line of display text from its four string fields.
 */
using System;
using Newtonsoft.Json;

namespace ShopInspection.Models.Units.Services
{
    [Obsolete("Uses data from Alteryx. Use TMTService for better results.")]
    public class TruckPMService : BaseModel
    {
        public string Type { set; get; }
        public string DueType { set; get; }
        public string DueTimeType { set; get; }
        public string TillDue { set; get; }

        /// <summary>
        /// When Type is exactly "No Services Due", that text is shown alone; otherwise all four
        /// fields are joined, and a null field adds nothing.
        /// </summary>
        [JsonIgnoreAttribute]
        public string CombinedString
        {
            get
            {
                if (Type == "No Services Due")
                    return Type;
                else return Type + " is " + DueType + ", Due at: " + DueTimeType + " and Till Due  on " + TillDue;
            }
        }
    }
}
