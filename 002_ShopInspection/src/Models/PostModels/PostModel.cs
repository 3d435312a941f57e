/*
 * Builds the posted shapes of an inspection from an InspectionModel. PostInspectionModel carries
 * the truck, every trailer, operations data, damages and checklist. PostTrailerInspectionModel
 * carries only the first trailer and has no truck or operations data. Trucks, trailers and tires
 * are copied field by field into Post types, and tires are reduced to the few fields listed in
 * PostTire. Damages, Inspections, services and campaigns are passed by reference, so they are the
 * same objects as in the source.
 */
using TordeRa;
using ShopInspection.Globals;
using ShopInspection.Models.DamageModels;
using ShopInspection.Models.InspectionItems;
using ShopInspection.Models.InspectionModels;
using ShopInspection.Models.Units;
using ShopInspection.Models.Units.Services;
using System;
using System.Collections.ObjectModel;

namespace ShopInspection.Models.PostModels
{
    public class PostInspectionModel : BaseModel
    {
        public ObservableCollection<PostTrailer> Trailers;
        public DateTime InspectionDateTime;
        public DateTime InspectionSubmissionDateTime;
        public string Username { get; set; }
        public string ShopId { get; set; }
        public PostTruck Truck { get; set; }
        public OperationDataModel OperationsData { get; set; }
        public Damages Damages { get; set; }
        public InspectionsModel Inspections { get; set; }
        public string WorkCardData { get; internal set; }

        /// <summary>
        /// Needs model.Truck, model.Trailers and every trailer's Tires to be non-null, because each
        /// is dereferenced while copying.
        /// </summary>
        public PostInspectionModel(InspectionModel model)
        {
            this.Username = model.Username;
            this.ShopId = model.ShopId;
            // Wraps the truck in a new PostTruck rather than copying the reference, which limits
            // the truck to the PostTruck fields.
            this.Truck = new PostTruck(model.Truck);
            this.Trailers = new ObservableCollection<PostTrailer>();
            // Keeps the trailer order of the model, one PostTrailer per Trailer.
            foreach (Trailer trailer in model.Trailers)
            {
                this.Trailers.Add(new PostTrailer(trailer));
            }
            this.InspectionDateTime = model.InspectionDateTime;
            this.InspectionSubmissionDateTime = model.InspectionSubmissionDateTime;
            this.OperationsData = model.OperationsData;
            this.Damages = model.Damages;
            this.Inspections = model.Inspections;
            this.WorkCardData = model.WorkCardData;
        }
    }

    public class PostTire
    {
        public int psi { get; set; }
        public string treadDepth { get; set; }
        public int Axle { get; set; }
        public int Seq { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// Copies only psi, treadDepth, Axle, Seq and Code. Other Tire data, such as
        /// InitialTreadDepth, is not included in the posted tire.
        /// </summary>
        public PostTire(Tire tire)
        {
            this.psi = tire.psi;
            this.treadDepth = tire.treadDepth;
            this.Axle = tire.Axle;
            this.Seq = tire.Seq;
            this.Code = tire.Code;
        }
    }

    public class PostTrailer
    {
        public bool SpareTire { get; set; }
        public string TrailerNumber { get; set; }
        public string LineOfBusiness { get; set; }
        public string TireConfigCode { get; set; }
        public ObservableCollection<TrailerPMService> Services { get; set; }
        public ObservableCollection<TMTService> ServicesDue { get; set; }
        public ObservableCollection<Campaign> Campaigns { get; set; }
        public ObservableCollection<PostTire> Tires { get; set; }
        public int ReeferHours { get; set; }
        public string AnnualDue { get; set; }
        public bool ATISystem { get; set; }
        public string Status { get; set; }
        public int WorkPendings { get; set; }
        public string VIN { get; set; }

        /// <summary>
        /// Scalar fields are copied. Services, ServicesDue and Campaigns are shared with the source
        /// trailer, while Tires is rebuilt.
        /// </summary>
        public PostTrailer(Trailer trailer)
        {
            this.VIN = trailer.VIN;
            this.SpareTire = trailer.SpareTire;
            this.TrailerNumber = trailer.TrailerNumber;
            this.LineOfBusiness = trailer.LineOfBusiness;
            this.TireConfigCode = trailer.TireConfigCode;
            // These collections are the trailer's own instances, so changing them afterwards also
            // changes what this object holds.
            this.Services = trailer.Services;
            this.ServicesDue = trailer.ServicesDue;
            this.Campaigns = trailer.Campaigns;
            // Requires trailer.Tires to be non-null. Each tire becomes a new PostTire.
            this.Tires = new ObservableCollection<PostTire>();
            foreach (Tire tire in trailer.Tires)
            {
                this.Tires.Add(new PostTire(tire));
            }
            this.ReeferHours = trailer.ReeferHours;
            this.AnnualDue = trailer.AnnualDue;
            this.ATISystem = trailer.ATISystem;
            this.Status = trailer.Status;
            this.WorkPendings = trailer.WorkPendings;
        }
    }

    public class PostTrailerInspectionModel: BaseModel
    {
        public PostTrailer Trailer;
        public DateTime InspectionDateTime;
        public DateTime InspectionSubmissionDateTime;
        public string Username { get; set; }
        public string ShopId { get; set; }
        public Damages Damages { get; set; }
        public InspectionsModel Inspections { get; set; }

        public string WorkCardData { get; internal set; }

        /// <summary>
        /// Needs at least one trailer in model.Trailers. Only index 0 is posted and any further
        /// trailers are dropped. Truck and OperationsData are not read at all.
        /// </summary>
        public PostTrailerInspectionModel(InspectionModel model)
        {
            this.Username = model.Username;
            this.ShopId = model.ShopId;
            // After the trailer-only TransferIntake, Trailers holds exactly the intake trailer, so
            // index 0 is that trailer.
            this.Trailer = new PostTrailer(model.Trailers[0]);
            this.InspectionDateTime = model.InspectionDateTime;
            this.InspectionSubmissionDateTime = model.InspectionSubmissionDateTime;
            this.Damages = model.Damages;
            this.Inspections = model.Inspections;
            this.WorkCardData = model.WorkCardData;
        }
    }
    public class PostTruck
    {
        public bool SpareTire { get; set; }
        public string UnitNumber { get; set; }
        public string SecurityCode { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string VIN { get; set; }
        public string EngineSerialNum { get; set; }
        public string Age { get; set; }
        public string InService { get; set; }
        public string TireConfigCode { get; set; }
        public int OdometerSys { get; set; }
        public int OdometerEntry { get; set; }
        public TruckPMService Service { get; set; }
        public ObservableCollection<TMTService> ServicesDue { get; set; }
        public bool ATISystem { get; set; }
        public string Status { get; set; }
        public int WorkPendings { get; set; }
        public ObservableCollection<Campaign> Campaigns { get; set; }
        public ObservableCollection<PostTire> Tires { get; set; }

        /// <summary>
        /// Requires truck and truck.Tires to be non-null. Scalar fields are copied and tires are
        /// rebuilt as PostTire objects.
        /// </summary>
        public PostTruck(Truck truck)
        {
            this.SpareTire = truck.SpareTire;
            this.UnitNumber = truck.UnitNumber;
            this.SecurityCode = truck.SecurityCode;
            this.Make = truck.Make;
            this.Model = truck.Model;
            this.VIN = truck.VIN;
            this.EngineSerialNum = truck.EngineSerialNum;
            this.Age = truck.Age;
            this.InService = truck.InService;
            this.TireConfigCode = truck.TireConfigCode;
            this.OdometerSys = truck.OdometerSys;
            this.OdometerEntry = truck.OdometerEntry;
            // Service, ServicesDue and Campaigns are shared references, not copies.
            this.Service = truck.Service;
            this.ServicesDue = truck.ServicesDue;
            this.ATISystem = truck.ATISystem;
            this.Status = truck.Status;
            this.WorkPendings = truck.WorkPendings;
            this.Campaigns = truck.Campaigns;
            this.Tires = new ObservableCollection<PostTire>();
            foreach (Tire tire in truck.Tires)
            {
                this.Tires.Add(new PostTire(tire));
            }
        }
    }
}
