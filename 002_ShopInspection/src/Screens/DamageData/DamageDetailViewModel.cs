/*
 * Holds the editable state of a damage detail screen and raises PropertyChanged from each wrapped
 * property setter so Xamarin.Forms bindings refresh. The constructor taking a page sets the
 * starting values and creates two commands that run the long-press handlers. The handlers look up
 * named elements on that page, and the InSelectionMode flag gates what they do.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ShopInspection.DamageData {
    public class DamageDetailViewModel : INotifyPropertyChanged {
        bool _roadWorthy;
        double _fontSize;
        string _description;
        int _equipmentNumber;
        List<string> _equipmentTypeOptions;
        /// <summary>
        /// Plain public fields such as this one raise no change notification, so bindings won't see
        /// later assignments.
        /// </summary>
        public int PhotoListItemHeight = 80;
        public bool InSelectionMode = false;
        DamageDetailPage page;
        int position;
        int _photoListHeight;
        bool _readWriteMode;
        public bool ReadWriteMode {
            get { return _readWriteMode; }
            set {
                _readWriteMode = value;
                OnPropertyChanged("ReadWriteMode");
            }
        }
        public double FontSize {
            get {
                return _fontSize;
            }
            set {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }
        public bool RoadWorthy {
            get {
                return _roadWorthy;
            }
            set {
                _roadWorthy = value;
                OnPropertyChanged("RoadWorthy");
            }
        }
        public int EquipmentNumber {
            get {
                return _equipmentNumber;
            }
            set {
                _equipmentNumber = value;
                OnPropertyChanged("EquipmentNumber");
            }
        }
        public string Description {
            get {
                return _description;
            }
            set {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        public List<string> EquipmentTypeOptions {
            get { return _equipmentTypeOptions; }
            set { _equipmentTypeOptions = value;
                OnPropertyChanged("EquipmentTypeOptions");
            }
        }

        /// <summary>
        /// Leaves page, both commands and the equipment options null and RoadWorthy false.
        /// </summary>
        public DamageDetailViewModel() { }
        public DamageDetailViewModel(DamageDetailPage page, double fontSize, bool ReadWriteMode) {
            // Shows text one size smaller than the value passed in, so 14 becomes 13.
            FontSize = fontSize - 1;
            this.page = page;
            this.ReadWriteMode = ReadWriteMode;
            // New damage records start out marked roadworthy.
            RoadWorthy = true;
            EquipmentTypeOptions = new List<string>() { "Truck", "Trailer", "Container", "Dolly" };
            LongPressedLabel = new Command(LongPressHandleAction);
            DeleteListClicked = new Command(LongPressDeleteHandleAction);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name when no argument is given. The
        /// null-conditional call makes raising the event a no-op when nothing is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        void LongPressDeleteHandleAction() {
            if (InSelectionMode) {
                var imagelist = page.FindByName("ImageList");
            }
        }

        /// <summary>
        /// The command parameter must be a boxed int, since the cast throws for any other type or
        /// null.
        /// </summary>
        void LongPressHandleAction(object obj) {
            if (!InSelectionMode) {
                InSelectionMode = true;
                position = (int)obj - 1;
                var NavPage = (NavigationPage)page.Parent;
                var ScrollView = page.FindByName("Scroller");
            }
        }
        /// <summary>
        /// Both commands are only created by the constructor that takes a page.
        /// </summary>
        public Command LongPressedLabel {
            set;
            get;
        }
        public Command DeleteListClicked {
            set;
            get;
        }
    }
}
