/*
 * Describes a due service and formats it for display.
 */
using System;
using Newtonsoft.Json;
using ShopInspection.Globals.Functions;

namespace ShopInspection.Models.Units.Services
{
    public class TMTService : BaseModel
    {
        public string Type { set; get; }
        public string DateDue { set; get; }

        /// <summary>
        /// Rebuilt on each read and not serialized. A non-null DateDue gives Type, then " on ",
        /// then the parsed date's short form; a null DateDue gives Type alone.
        /// </summary>
        [JsonIgnore()]
        public string CombinedString
        {
            get
            {
                if (DateDue != null)
                    return Type
                                 + " on " + General.DateTimeParseSafe(DateDue).ToShortDateString();
                else return Type;
            }
        }
    }
}
