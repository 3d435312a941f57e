/*
 * Backs a popup for editing one tire. The constructor marks the tire reviewed and loads its saved
 * values into bindable strings. The Psi and TreadDepth setters then write clamped integers
 * straight back onto that same Tire. The display keeps the text as typed while the tire receives
 * the range-limited value.
 */
using ShopInspection.Globals.Functions;
using ShopInspection.Globals;
using Rg.Plugins.Popup.Extensions;
using ShopInspection.Models.Units;

namespace ShopInspection.CustomViews
{
    public class TireDataPopupPageViewModel : ViewModelBase
    {
        public TireDataPopupPageViewModel(Tire tire)
        {
            tire.Reviewed = true;
            // Assigned ahead of the TreadDepth and Psi assignments below, because both setters
            // read and write this tire.
            this.tire = tire;

            // Only a tire that already had input gets its depth loaded, and the setter rewrites
            // tire.treadDepth with the clamped value.
            if(tire.StartedInput)
            {
                TreadDepth = tire.treadDepth;
            }

            NotSpare = tire.Axle != 0 && tire.Seq != 0;
            Code = tire.Code;
            // Loading through the setter marks PsiEdited and clamps, so an edited pressure of 0 is
            // raised to LOWEST_PSI_ALLOWED when that bound is above zero.
            if (tire.PsiEdited)
            {
                Psi = tire.psi.ToString() ?? "";
            }
            else if (tire.psi > 0)
            {
                Psi = tire.psi.ToString() ?? "";
            }

            initialTreadDepth = tire.InitialTreadDepth;
        }
        bool _notSpare;
        public bool NotSpare
        {
            get => _notSpare;
            set
            {
                _notSpare = value;
                OnPropertyChanged(nameof(NotSpare));
            }
        }
        
        string _psi;
        public string Psi
        {
            get => _psi;
            set
            {
                // Clearing the field zeroes tire.psi only once the pressure has been edited; an
                // unedited tire keeps its stored value.
                if (string.IsNullOrEmpty(value))
                {
                    if (tire.PsiEdited)
                    {
                        tire.psi = 0;
                    }
                    _psi = "";
                }
                else
                {
                    if (tire != null)
                    {
                        tire.PsiEdited = true;
                    }
                    // A value above HIGHEST_PSI_ALLOWED shows as typed, but tire.psi stores
                    // HIGHEST_PSI_ALLOWED.
                    _psi = value;
                    int psi = General.IntParseSafe(value);
                    if (psi < Constants.LOWEST_PSI_ALLOWED)
                    {
                        psi = Constants.LOWEST_PSI_ALLOWED;
                    }
                    else if (psi > Constants.HIGHEST_PSI_ALLOWED)
                    {
                        psi = Constants.HIGHEST_PSI_ALLOWED;
                    }
                    tire.psi = psi;
                }
                 OnPropertyChanged(nameof(Psi));
            }
        }
        string _treadDepth;
        int initialTreadDepth;
        public string TreadDepth
        {
            get => _treadDepth;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // The first clear of an untouched tire leaves treadDepth alone, while later
                    // clears store "0", because StartedInput is set after every assignment.
                    if (tire.StartedInput)
                    {
                        tire.treadDepth = "0";
                    }
                    _treadDepth = "";
                }
                else
                {
                    _treadDepth = value;
                    int val = General.IntParseSafe(value);
                    if (val < Constants.LOWEST_TREAD_DEPTH_ALLOWED)
                    {
                        val = Constants.LOWEST_TREAD_DEPTH_ALLOWED;
                    }
                    else if (val > Constants.HIGHEST_TREAD_DEPTH_ALLOWED)
                    {
                        val = Constants.HIGHEST_TREAD_DEPTH_ALLOWED;
                    }
                    tire.treadDepth = "" + val;
                }
                OnPropertyChanged(nameof(TreadDepth));
                if(tire != null)
                {
                    tire.StartedInput = true;
                }
            }
        }

        string _title;
        Tire tire;
        public string Title
        {
            get
            {
                // Built on each read, so unit 123 with code LF gives "123 LF Tire Data"; a value
                // given to the setter is kept only in _title.
                return tire.UnitNumber + " " + Code + " Tire Data";
            }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        string _code;
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged("Code");
            }
        }
    }
}
