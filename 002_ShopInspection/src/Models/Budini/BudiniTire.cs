/*
 * Plain holder of four string values for one tire; all start null.
 */
namespace ShopInspection.Models.Budini
{
    public class BudiniTire
    {
        public string WP { get; set; }
        public string PsiM { get; set; }
        public string PsiA { get; set; }
        public string LTD { get; set; }
    }
}
