/*
 * Holds one tire's display strings, each defaulting to empty.
 */
namespace ShopInspection.Models.Razor
{
    public class TireWC
    {
        public string Psi = "";
        public string TreadDepth = "";
        public string WP = "";
    }
}
