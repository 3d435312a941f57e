/*
 * Holds bindable state for the tire data screen. Every boolean setter stores the value and raises
 * OnPropertyChanged with the property's own name, even when the value is unchanged. Bound views
 * therefore refresh on every assignment.
 */
using System.Collections.ObjectModel;
using ShopInspection.Globals;
using ShopInspection.Models;
using ShopInspection.Models.Units;

namespace ShopInspection.TireData
{
    public class TireDataPageViewModel : ViewModelBase
    {
        private bool haltecOn;

        public bool HaltecOn
        {
            get => haltecOn;
            set
            {
                haltecOn = value;
                OnPropertyChanged(nameof(HaltecOn));
            }
        }


        private bool firstVisible;

        public bool FirstVisible
        {
            get => firstVisible;
            set
            {
                firstVisible = value;
                OnPropertyChanged(nameof(FirstVisible));
            }
        }


        private bool secondVisible;

        public bool SecondVisible
        {
            get => secondVisible;
            set
            {
                secondVisible = value;
                OnPropertyChanged(nameof(SecondVisible));
            }
        }


        private bool thirdVisible;

        public bool ThirdVisible
        {
            get => thirdVisible;
            set
            {
                thirdVisible = value;
                OnPropertyChanged(nameof(ThirdVisible));
            }
        }


        private bool indicatorRunning;

        public bool IndicatorRunning
        {
            get => indicatorRunning;
            set
            {
                indicatorRunning = value;
                OnPropertyChanged(nameof(IndicatorRunning));
            }
        }

        /// <summary>
        /// This is a public field, not a property, so replacing the reference raises no
        /// notification. Only adding or removing items is reported, through the collection's own
        /// change events.
        /// </summary>
        public ObservableCollection<Trailer> Trailers = new ObservableCollection<Trailer>();
    }
}
