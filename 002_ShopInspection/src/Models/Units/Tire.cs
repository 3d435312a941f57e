/*
 * Holds one tire's pressure, tread depth, position and code, along with flags that track input.
 * Position is Axle plus Seq; Truck.HasSpare treats Axle 0 with Seq 0 as the spare, and both
 * default to 0. Only psi, Axle, Seq, treadDepth and Code raise PropertyChanged; the flags and
 * public fields change silently.
 */
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;

namespace ShopInspection.Models.Units
{
    public class Tire: BaseModel
    {
        int _psi = 0;
        int _axle = 0;
        int _seq = 0;
        /// <summary>
        /// Tread depth is kept as text and defaults to "0", while InitialTreadDepth is an int.
        /// </summary>
        string _treadDepth = "0";
        string _code;
        bool _startedInput = false;

        public int InitialTreadDepth = 0;
        public string UnitNumber;
        public bool PsiEdited = false;
        public bool Reviewed = false;
        public bool SpareAdded = false;
        public int psi
        {
            set
            {
                _psi = value;
                OnPropertyChanged("psi");
            }
            get { return _psi; }
        }
        public int Axle
        {
            set
            {
                _axle = value;
                OnPropertyChanged("Axle");
            }
            get { return _axle; }
        }

        public int Seq
        {
            set
            {
                _seq = value;
                OnPropertyChanged("Seq");
            }
            get { return _seq; }
        }

        public string treadDepth
        {
            set
            {
                _treadDepth = value;
                OnPropertyChanged("treadDepth");
            }
            get { return _treadDepth; }
        }

        public string Code
        {
            set
            {
                _code = value;
                OnPropertyChanged("Code");
            }
            get { return _code; }
        }

        public bool StartedInput
        {
            set
            {
                this._startedInput = value;
            }
            get { return _startedInput; }
        }

        /// <summary>
        /// Axle and Seq stay at 0 here, so a tire built this way counts as a spare in
        /// Truck.HasSpare until a position is set.
        /// </summary>
        public Tire()
        {
            psi = 0;
            treadDepth = "0";
        }

        public Tire(int psi, string treadDepth)
        {
            this.psi = psi;
            this.treadDepth = treadDepth;
        }
    }
}
