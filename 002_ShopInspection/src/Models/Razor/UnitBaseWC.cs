/*
 * Holds the fields shared by truck and trailer work cards and turns a flat tire list into per-axle
 * groups for display. Subclass constructors fill the information items and additional issues, then
 * call the tire setter. The tire setter rebuilds the axle list from scratch on every call.
 */
using System.Collections.ObjectModel;
using ShopInspection.Models.InspectionItems;
using ShopInspection.Models.Units;

namespace ShopInspection.Models.Razor
{
    public class UnitBaseWC
    {
        public string UnitNumber;
        public string ServiceDue;
        public string DriverName;
        public string CellNumber;
        public string WorkPendings;
        public string ROsSinceLastPM;
        public string PMsDue;
        public ObservableCollection<TireWC> Tires = new ObservableCollection<TireWC>();

        public ObservableCollection<Axle> Axles = new ObservableCollection<Axle>();

        public ObservableCollection<InformationItem> InformationItems = new ObservableCollection<InformationItem>();

        public string Description;

        public ObservableCollection<InspectionAdditionalItem> AdditionalIssues = new ObservableCollection<InspectionAdditionalItem>();

        /// <summary>
        /// Fills the scalar fields with fixed sample values, leaving tires, axles and the other
        /// collections untouched.
        /// </summary>
        public void  SetTestDataExceptTires()
        {
            UnitNumber = "65412";
            ServiceDue = "AB Today Srvcs";
            DriverName = "Sample Test Driver";
            CellNumber = "5551239876";
            WorkPendings = "Many Works are pending";
            ROsSinceLastPM = "Ive gotten 3 Ros since last PM";
            PMsDue = "Today now 123";
            Description =
                "Looks all good to me except mauybe nt so much if you look closely";
        }



        public void SetTires(ObservableCollection<Tire> tires, bool isTruck)
        {
            SetAxles(tires,isTruck);
        }


        void SetAxles(ObservableCollection<Tire> tires, bool isTruck)
        {
            // Cleared first so that repeated calls replace the axles instead of appending to them.
            Axles.Clear();
            // Distinct axle numbers sorted ascending; for example, tires on axles 2, 0, 1, 2 give
            // 0, 1, 2 and so three Axle groups.
            var allAxles = new System.Collections.Generic.List<int>();
            foreach (var tire in tires)
            {
                if (!allAxles.Contains(tire.Axle))
                {
                    allAxles.Add(tire.Axle);
                }
            }

            allAxles.Sort();

            // for Faulty truk Axle entry ( fasle value)
            // Shifting zero Axle entry to second position
            bool zeroAxlePresent = false;
            
            foreach (var axle in allAxles)
            {
                if (axle == 0)
                    zeroAxlePresent = true;

                ObservableCollection<TireWC> axleTire = new ObservableCollection<TireWC>();
                foreach (var tire in tires)
                {
                    if (tire.Axle == axle)
                    {
                        // Inserting at the front reverses the input order within an axle, so tires
                        // A then B on axle 1 display as B, A.
                        axleTire.Insert(0,new TireWC
                        {
                            Psi = tire.psi.ToString() ?? "",
                            TreadDepth = tire.treadDepth ,
                            WP = tire.Code 
                        });
                    }
                }

                Axles.Add(new Axle{Tires = axleTire });
            }


            // For trucks with axle 0 and at least one other axle, moves the first group to second
            // place, so 0, 1, 2 becomes 1, 0, 2; a lone axle stays where it is.
            if(isTruck && zeroAxlePresent && Axles.Count > 1)
                Axles.Move(0,1);
        }
    }

    public class Axle
    {
        public ObservableCollection<TireWC> Tires = new ObservableCollection<TireWC>();

    }

    public class InformationItem
    {
        public string Label;
        public string Value;
    }
}
