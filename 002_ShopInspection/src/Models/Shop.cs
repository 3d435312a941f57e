/*
 * Describes a shop. Only Name raises PropertyChanged, so bound views refresh when the name changes
 * but not when Id, Type, Email or FullName change.
 */
namespace ShopInspection.Models
{
    public class Shop: BaseModel
    {
        string _name;

        public string Id { get; set; }

        public string Type { get; set; }
        public string Email { set; get; }
        public string FullName { set; get; }
        public string Name
        {
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
            get { return _name; }
        }
    }
}
