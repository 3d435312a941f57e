/*
 * Holds one damage photo: its file path and base64 data, which are serialized, and its list
 * position, selection state and highlight colour, which are only shown. Both constructors start
 * Color as Transparent, so the image is unhighlighted until Selected is set. Selected drives
 * Color. Index drives the numbered caption that IndexText returns.
 */
using TordeRa;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace ShopInspection.Models.DamageModels
{
    public class DamageImage : BaseModel
    {
        /// <summary>
        /// Parameterless constructor used when no image data is supplied; only the highlight colour
        /// is set.
        /// </summary>
        public DamageImage() {
            this.Color = Color.Transparent;
        }
        
        /// <summary>
        /// Assigns the private _index directly, so no Index or IndexText change notification is
        /// raised during construction.
        /// </summary>
        public DamageImage(ImageSource source, string path, string base64Image, int index) {
            this.Image = source;
            this.path = path;
            _index = index;
            this.Color = Color.Transparent;
            this.base64Image = base64Image;
        }

        private string _path;
        [JsonIgnore]
        private string _indexText;
        [JsonIgnore]
        private ImageSource _image;
        [JsonIgnore]
        private int _index;

        [JsonIgnore]
        private bool _selected;
        [JsonIgnore]
        public bool Selected
        {
            get
            {
                return this._selected;
            }
            // Setting Selected also sets Color: LightGray when true, Transparent when false. The
            // Color setter raises its own notification before "Selected" is raised.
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

        [JsonIgnore]
        private Color _color;
        [JsonIgnore]
        public Color Color
        {
            get
            {
                return this._color;
            }
            set
            {
                this._color = value;
                this.OnPropertyChanged("Color");
            }
        }

        [JsonIgnore]
        public ImageSource Image {
			get => this._image;
			set { 
                this._image = value;
                this.OnPropertyChanged("Image");
            }
        }
        [JsonIgnore]
        public string IndexText {
			// The getter ignores the stored _indexText and builds the caption from the zero-based
			// index. For example, _index 0 gives "1." and _index 4 gives "5.".
			get => (this._index + 1).ToString() + ".";
			set {
                this._indexText = value;
                this.OnPropertyChanged("IndexText");
            }
        }

        [JsonIgnore]
        public int Index {
            get => this._index;
            // Assigning IndexText here only triggers its "IndexText" notification, so a bound
            // caption re-reads the getter with the new index. The empty string passed in is never
            // returned.
            set
            {
                this._index = value;
                this.IndexText = "";
                this.OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Unlike the JsonIgnore members, path is serialized along with base64Image.
        /// </summary>
        public string path { 
            get => this._path;
            set {
                this._path = value;
                this.OnPropertyChanged("path");
            }
        }
        public string base64Image { get; set; }
    }
}
