/*
 * Holds a campaign's number and description; setting either raises no change notification.
 */
namespace ShopInspection.Models
{
    public class Campaign: BaseModel
    {
        public string CampaignNum { set; get; }
        public string CampaignDescription { set; get; }
    }
}
