/*
 * Models a complete vehicle inspection and its checklist. InspectionModel collects truck,
 * trailers, operations data, damages and checklist results. The TransferIntake overloads load it
 * from an intake: the general overload brings in a truck with trailers, and the trailer-only
 * overload clears truck, operations data and damages. Both overloads seed each tire's
 * InitialTreadDepth from its treadDepth text. Display-only members such as Color, SomeImage and
 * the TrailerOnlyMode flags are derived from this state. InspectionsModel holds the fixed
 * checklist items and the additional issues, and GetAllInspectionItems lists only the items named
 * in Constants.INSPECTIONS_LIST.
 */
using TordeRa;
using Newtonsoft.Json;
using ShopInspection.Globals;
using ShopInspection.Models.DamageModels;
using ShopInspection.Models.Intakes;
using ShopInspection.Models.InspectionItems;
using ShopInspection.Models.Units;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ShopInspection.Models.InspectionModels
{
    /// <summary>
    /// One inspection record. It is created with today's local time, an empty truck, empty damages,
    /// an empty checklist and no trailers.
    /// </summary>
    public class InspectionModel : BaseModel
    {
        public string Username { get; set; }
        public string ShopId { get; set; }
        public ObservableCollection<Trailer> Trailers;
        public DateTime InspectionDateTime;
        public DateTime InspectionSubmissionDateTime;
		[JsonIgnore]
        public string InspectionDateTimeAsString 
		{ 
			get => this.InspectionDateTime.ToString(); 
		}

        [JsonIgnore]
        public string ShopName { get; set; }

        [JsonIgnore]
        public string SomeImage { 
        
            // Picks the status icon from the submission timestamp's Kind. A default DateTime has
            // Kind Unspecified, so a submission time never assigned shows the yellow arrow. A
            // Local or Utc time, such as one taken from DateTime.Now, shows the green check mark.
            get
            {
                if (this.InspectionSubmissionDateTime.Kind == DateTimeKind.Unspecified)
                    return "arrowyellow.png";
                else
                {
                    return "checkmarkgreen.png";
                }
            }
            // The assigned value is discarded. Assigning anything only raises "SomeImage", so a
            // view re-reads the icon after InspectionSubmissionDateTime changes.
            set
            {
                this.OnPropertyChanged("SomeImage");
            }
        
        }
        public Truck Truck { get; set; }
        public OperationDataModel OperationsData { get; set; }
        public Damages Damages { get; set; }

        [JsonIgnore]
        public string InspectionNotes { get; set; }

        /// <summary>
        /// Needs Inspections to be non-null. An item that Contains already finds in AdditionalItems
        /// is not added a second time, so repeated calls with the same item leave one entry.
        /// </summary>
        public void AddAdditionalIssue(InspectionAdditionalItem item)
        {
            if(!this.Inspections.AdditionalItems.Contains(item))
                this.Inspections.AdditionalItems.Add(item);
        }

        public InspectionsModel Inspections { get; set; }

        private bool _selected;
        [JsonIgnore]
        public bool Selected
        {
            get
            {
                return this._selected;
            }
            // Only Color raises a notification here: LightGray when true, Transparent when false.
            set
            {
                this._selected = value;
                if (value == true)
                {
                    this.Color = Color.LightGray;
                }
                else
                {
                    this.Color = Color.Transparent;
                }
            }
        }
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

        public bool TrailerOnlyMode
        {
            get
            {
                // True only when there is no truck or the truck's VIN is null or empty, and at
                // least one trailer is present. For example, a null Truck with one trailer gives
                // true, while an empty Truck with no trailers gives false.
                return (Truck == null || string.IsNullOrEmpty(Truck.VIN)) && (Trailers != null && Trailers.Count > 0);
            }
            // The assigned value is ignored. Assigning only raises the notification so bindings
            // re-read the computed flag.
            set
            {
                OnPropertyChanged("TrailerOnlyMode");
            }
        }

        /// <summary>
        /// Always the inverse of TrailerOnlyMode. Its setter, like TrailerOnlyMode's, only raises a
        /// notification.
        /// </summary>
        public bool NotTrailerOnlyMode
        {
            get
            {
                return !TrailerOnlyMode;
            }
            set
            {
                OnPropertyChanged("NotTrailerOnlyMode");
            }
        }
        /// <summary>
        /// Set only by the trailer-only TransferIntake, where it refers to the same object as
        /// Trailers[0].
        /// </summary>
        public Trailer Trailer { get; set; }
        /// <summary>
        /// Can be assigned only from within this assembly.
        /// </summary>
        public string WorkCardData { get; internal set; }

        public InspectionModel()
        {
            // DateTime.Now has Kind Local. InspectionSubmissionDateTime stays at its default
            // Unspecified value until assigned, which SomeImage depends on.
            InspectionDateTime = DateTime.Now;
            this.Damages = new Damages();
            this.Inspections = new InspectionsModel();
            this.Truck = new Truck();
            this.Trailers = new ObservableCollection<Trailer>();
        }

        /// <summary>
        /// Loads a trailer-only intake. Truck, OperationsData and Damages are set to null, so later
        /// code reading them must handle null. The checklist in Inspections is left as it was.
        /// </summary>
        public void TransferIntake(TrailerInspectionModelIntake intake)
        {
            this.Truck = null;
            this.OperationsData = null;
            this.Damages = null;
            this.Trailers = new ObservableCollection<Trailer>();
            this.Trailers.Add(intake.Trailer);
            // Trailer and the single list entry are the same object, so edits through either are
            // seen through both.
            this.Trailer = intake.Trailer;

            //convert treaddepth's to init
            foreach (var trailer in this.Trailers)
            {
                foreach (var item in trailer.Tires)
                {
                    // Expects intake.Trailer and its Tires to be non-null. Each tire's tread depth
                    // text is parsed into InitialTreadDepth, keeping the starting value next to
                    // the editable text.
                    item.InitialTreadDepth = ShopInspection.Globals.Functions.General.IntParseSafe(item.treadDepth);
                }
            }
        }

        /// <summary>
        /// Loads a full intake by reference. Truck, Trailers, OperationsData and Damages become the
        /// intake's own objects, and Trailer is left unchanged. A null Truck or null Trailers in
        /// the intake replaces the defaults from the constructor with null.
        /// </summary>
        public void TransferIntake(InspectionModelIntake intake)
        {
            this.Truck = intake.Truck;

            //convert treaddepth's to init
            if (this.Truck != null)
            {
                foreach (var item in this.Truck.Tires)
                {
                    item.InitialTreadDepth = ShopInspection.Globals.Functions.General.IntParseSafe(item.treadDepth);
                }
                // Seeds the entered odometer with the system odometer, so the editable reading
                // starts at the recorded value.
                this.Truck.OdometerEntry = this.Truck.OdometerSys;
            }

            // Every trailer in a non-null list needs a non-null Tires collection, because the loop
            // below walks each one.
            this.Trailers = intake.Trailers;
            
            //convert treaddepth's to init
            if (this.Trailers != null)
            {
                foreach (var trailer in this.Trailers)
                {
                    foreach (var item in trailer.Tires)
                    {
                        item.InitialTreadDepth = ShopInspection.Globals.Functions.General.IntParseSafe(item.treadDepth);
                    }
                }
            }

            this.OperationsData = intake.OperationsData;
            this.Damages = intake.Damages;
        }
    }

    /// <summary>
    /// Checklist of twelve fixed items, each labelled from Constants, plus a growing list of
    /// additional issues.
    /// </summary>
    public class InspectionsModel
    {
        public InspectionItem ExteriorLights = new InspectionItem() { Label = Constants.EXTERIOR_LIGHTS };
        public InspectionItem Windshield = new InspectionItem() { Label = Constants.WINDSHIELD };
        public InspectionItem InteriorLights = new InspectionItem() { Label = Constants.INTERIOR_LIGHTS };
        public InspectionItem WarningLights = new InspectionItem() { Label = Constants.WARNING_LIGHTS };
        public InspectionItem Horns = new InspectionItem() { Label = Constants.HORNS };
        public InspectionItem FireExtinguisher = new InspectionItem() { Label = Constants.FIRE_EXTINGUISHER };
        public InspectionItem InteriorCondition = new InspectionItem() { Label = Constants.INTERIOR_CONDITION };
        public InspectionItem FluidAndBelts = new InspectionItem() { Label = Constants.FLUIDS_AND_BELTS };
        public InspectionItem AirLinesPigrail = new InspectionItem() { Label = Constants.AIR_LINES_AND_PIGTAIL };
        public InspectionItem MudFlaps = new InspectionItem() { Label = Constants.MUD_FLAPS };
        public InspectionItem TrailerBrakes = new InspectionItem() { Label = Constants.TRAILER_BRAKES };
        public InspectionItem SpareTire = new InspectionItem() { Label = Constants.SPARE_TIRE };
        /// <summary>
        /// Starts empty. AddAdditionalIssue on InspectionModel appends to it without duplicates.
        /// </summary>
        public ObservableCollection<InspectionAdditionalItem> AdditionalItems = new ObservableCollection<InspectionAdditionalItem>();

        /// <summary>
        /// Builds a new list each call, in a fixed order, holding only the items whose label
        /// appears in Constants.INSPECTIONS_LIST. A null field is replaced in the list by a fresh
        /// item with the right label, but that item is not stored back. Edits to it stay on the
        /// returned list and do not reach this model.
        /// </summary>
        public ObservableCollection<InspectionItem> GetAllInspectionItems()
        {
            ObservableCollection<InspectionItem> items = new ObservableCollection<InspectionItem>();

            if(Constants.INSPECTIONS_LIST.Contains(Constants.EXTERIOR_LIGHTS))
                items.Add(this.ExteriorLights == null ? new InspectionItem { Label = Constants.EXTERIOR_LIGHTS } : this.ExteriorLights);
            
            if (Constants.INSPECTIONS_LIST.Contains(Constants.WINDSHIELD))
                items.Add(this.Windshield == null ? new InspectionItem { Label = Constants.WINDSHIELD } : this.Windshield);
            
            if (Constants.INSPECTIONS_LIST.Contains(Constants.INTERIOR_LIGHTS))
                items.Add(this.InteriorLights == null ? new InspectionItem { Label = Constants.INTERIOR_LIGHTS } : this.InteriorLights);
            
            if (Constants.INSPECTIONS_LIST.Contains(Constants.WARNING_LIGHTS))
                items.Add(this.WarningLights == null ? new InspectionItem { Label = Constants.WARNING_LIGHTS } : this.WarningLights);
            
            if (Constants.INSPECTIONS_LIST.Contains(Constants.HORNS))
                items.Add(this.Horns == null ? new InspectionItem { Label = Constants.HORNS } : this.Horns);
            
            if (Constants.INSPECTIONS_LIST.Contains(Constants.FIRE_EXTINGUISHER))
                items.Add(this.FireExtinguisher == null ? new InspectionItem { Label = Constants.FIRE_EXTINGUISHER } : this.FireExtinguisher);

            if (Constants.INSPECTIONS_LIST.Contains(Constants.INTERIOR_CONDITION))
                items.Add(this.InteriorCondition == null ? new InspectionItem { Label = Constants.INTERIOR_CONDITION } : this.InteriorCondition);

            if (Constants.INSPECTIONS_LIST.Contains(Constants.FLUIDS_AND_BELTS))
                items.Add(this.FluidAndBelts == null ? new InspectionItem { Label = Constants.FLUIDS_AND_BELTS } : this.FluidAndBelts);

            if (Constants.INSPECTIONS_LIST.Contains(Constants.AIR_LINES_AND_PIGTAIL))
                items.Add(this.AirLinesPigrail == null ? new InspectionItem { Label = Constants.AIR_LINES_AND_PIGTAIL } : this.AirLinesPigrail);
            
            if (Constants.INSPECTIONS_LIST.Contains(Constants.MUD_FLAPS))
                items.Add(this.MudFlaps == null ? new InspectionItem { Label = Constants.MUD_FLAPS } : this.MudFlaps);
            
            if (Constants.INSPECTIONS_LIST.Contains(Constants.TRAILER_BRAKES))
                items.Add(this.TrailerBrakes == null ? new InspectionItem { Label = Constants.TRAILER_BRAKES } : this.TrailerBrakes);

            if (Constants.INSPECTIONS_LIST.Contains(Constants.SPARE_TIRE))
                items.Add(this.SpareTire == null ? new InspectionItem { Label = Constants.SPARE_TIRE } : this.SpareTire);

            // Items taken from fields are the same objects as the fields, so edits made through
            // the list update the model directly.
            return items;
        }
    }
}
