/*
 * Describes a trailer PM service as a due label plus a due type, and is marked obsolete in favor
 * of TMTService.
 */
using Newtonsoft.Json;
using System;

namespace ShopInspection.Models.Units.Services
{
    [Obsolete("Uses data from Alteryx. Use TMTService for better results.")]
    public class TrailerPMService : BaseModel
    {
        public string ServiceDue { set; get; }
        public string DueType { set; get; }
        /// <summary>
        /// For example, "PM" and "Overdue" give "PM is Overdue"; the text is not serialized.
        /// </summary>
        [JsonIgnoreAttribute]
        public string CombinedString
        {
            get
            {
                return this.ServiceDue + " is " + DueType;
            }
        }
    }
}
