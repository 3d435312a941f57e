/*
 * Holds a note text together with its inspection date and time.
 */
using TordeRa;
using System;

namespace ShopInspection.Models.InspectionItems
{
    public class InspectionsNote
    {
        public string Note { get; set; }
        public DateTime InspectionDateTime { get; set; }
    }
}
