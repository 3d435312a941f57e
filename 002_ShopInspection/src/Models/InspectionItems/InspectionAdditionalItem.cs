/*
 * Holds one extra issue raised during an inspection: the unit number, comments, system and
 * assembly codes, and the damage photos attached to it. The code strings and Images are plain
 * data. The ComponentCode objects, Color, Selected, FullCode and ImageCount exist only for display
 * and are marked JsonIgnore. Setting Selected recolours the row through Color. Each settable
 * property raises OnPropertyChanged with its own name when assigned.
 */
using TordeRa;
using Newtonsoft.Json;
using ShopInspection.Models.DamageModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ShopInspection.Models.InspectionItems
{
    public class InspectionAdditionalItem : BaseModel
    {
        private string _unitNumber;
        public string UnitNumber {
            get => this._unitNumber;
            set {
                this._unitNumber = value;
                this.OnPropertyChanged("UnitNumber");
            }
        }

        private string _comments;
        public string Comments {
            get => this._comments;
            set {
                this._comments = value;
                this.OnPropertyChanged("Comments");
            }
        }

        private string _systemCode;
        public string SystemCode {
            get => this._systemCode;
            set
            {
                this._systemCode = value;
                this.OnPropertyChanged("SystemCode");
            }
        }

        private string _assemblyCode;
        public string AssemblyCode
        {
            get => this._assemblyCode;
            set
            {
                this._assemblyCode = value;
                this.OnPropertyChanged("AssemblyCode");
            }
        }

        private ObservableCollection<DamageImage> images;
        /// <summary>
        /// Replacing the whole collection raises "Images". Adding to or removing from the existing
        /// collection does not raise anything on this object, so ImageCount is not re-notified
        /// either way.
        /// </summary>
        public ObservableCollection<DamageImage> Images
        {
            get => this.images;
            set
            {
                this.images = value;
                this.OnPropertyChanged("Images");
            }
        }

        [JsonIgnore]
        private bool _selected;

        [JsonIgnore]
        private Color _color;

        [JsonIgnore]
        public Color Color
        {
            get => this._color;
            set
            {
                this._color = value;
                this.OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// Joins the two codes with a hyphen, e.g. SystemCode "013" and AssemblyCode "002" give
        /// "013-002". A null code becomes an empty side, so both null gives "-".
        /// </summary>
        [JsonIgnore]
        public string FullCode {
            get => this.SystemCode + "-" + this.AssemblyCode;
        }

        /// <summary>
        /// The selected system code object kept for display. It is not serialized and is separate
        /// from the SystemCode string.
        /// </summary>
        private ComponentCode _systemComponentCode;
        [JsonIgnore]
        public ComponentCode SystemComponentCode {
            get => this._systemComponentCode;
            set {
                this._systemComponentCode = value;
                this.OnPropertyChanged("SystemComponentCode");
            }
        }

        private ComponentCode _assemblyComponentCode;
        [JsonIgnore]
        public ComponentCode AssemblyComponentCode {
            get => this._assemblyComponentCode;
            set {
                this._assemblyComponentCode = value;
                this.OnPropertyChanged("AssemblyComponentCode");
            }
        }

        [JsonIgnore]
        public string ImageCount
        {
            // Returns the photo count as text, and "0" when Images is null. For example, three
            // images give "3".
            get
            {
                if (this.Images != null)
                    return this.Images.Count.ToString() ?? "";
                else
                    return "0";
            }
        
        }

        [JsonIgnore]
        public bool Selected
        {
            get
            {
                return this._selected;
            }
            // True highlights the item in LightGray and false resets it to Transparent. Color
            // raises its own notification first, then "Selected" is raised.
            set
            {
                this._selected = value;
                if (this.Selected == true)
                {
                    this.Color = Color.LightGray;
                }
                else
                {
                    this.Color = Color.Transparent;
                }
                this.OnPropertyChanged("Selected");
            }
        }
        /// <summary>
        /// Starts Color as Transparent, because a default Color value is not the transparent colour
        /// the Selected setter uses.
        /// </summary>
        public InspectionAdditionalItem() {
            this.Color = Color.Transparent;
        }
    }
}
