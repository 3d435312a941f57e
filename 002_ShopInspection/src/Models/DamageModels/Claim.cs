/*
 * Holds a claim number and the free-text comments for a claim.
 */
using TordeRa;

namespace ShopInspection.Models.DamageModels
{
    public class Claim : BaseModel
    {
        public string claimNumber { get; set; }
        public string claimComments { get; set; }
    }
}
