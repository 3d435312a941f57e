/*
 * Backs a popup page that shows a damage quadrant, its description and a list of photos. A long
 * press switches the popup into selection mode once, recoloring the hosting navigation bar and
 * enabling the photo list and the button so photos can be deleted. The photo list height is
 * derived from the photo count.
 */
using ShopInspection.Models.DamageModels;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using TordeRa;

namespace ShopInspection.CustomViews
{
    public class MyPopupViewModel : ViewModelBase
    {

        private int _quad;
        public Command LongPressedLabel { get; set; }
		/// <summary>
		/// Set by the first long press and never cleared here, so later long presses do nothing.
		/// </summary>
		public bool InSelectionMode;		

		private string _description;
        private MyPopupPage page;
		/// <summary>
		/// Row height used by PhotoListHeight, which also adds a 16-unit gap per row.
		/// </summary>
		public int PhotoListItemHeight = 80;

        public MyPopupViewModel(MyPopupPage page, int quad)
        {
            this.page = page;
            this.Quad = quad;
            LongPressedLabel = new Command(LongPressHandleAction);
        }

        private void LongPressHandleAction(object obj)
        {
			if (!InSelectionMode)
			{
				InSelectionMode = true;
				// The page must sit directly inside a NavigationPage, or this cast throws.
				NavigationPage navigationPage = (NavigationPage)page.Parent;
				Animation animation = new Animation();
				var colorChange = new Animation(
					v => navigationPage.BarBackgroundColor = Utils.ColorFromTo(Color.FromRgb(176, 0, 34), Color.FromRgb(96, 88, 101), v),
					0, 1,
					Easing.CubicOut);
				animation.Add(0, 1, colorChange);
				// Runs for 500 ms with 16 ms ticks, moving the bar color from the red value to the
				// gray value as v goes from 0 to 1.
				animation.Commit(navigationPage, "NavigationColorCHnage", 16, 500);

				READ_ONLY = true;
				((ListView)page.FindByName("ImageList")).IsEnabled = true;
				// Both controls are found by their XAML names, so renaming them in the page breaks
				// these lookups.
				Button button = (Button)page.FindByName("PhotoButton");
				button.IsEnabled = true;
				button.Text = "Delete Photo(s)";
			}
		}

		private int _photoListHeight;

		private ObservableCollection<DamageImage> _images = new ObservableCollection<DamageImage>();

		internal void ResetImagesSources()
		{
			foreach (var image in Images)
			{
				// Rebuilds each source from its stored file path, replacing whatever source the
				// item held.
				image.Image = Xamarin.Forms.ImageSource.FromFile(image.path);
			}
		}

		public int Quad { get { return _quad; } set 
				{ 
				_quad = value; 
					OnPropertyChanged("Quad"); 
				} }
        public string Description { get 
            { return _description; 
            } set 
            { 
                _description = value;
				OnPropertyChanged("Description");
			} 
        }
        public ObservableCollection<DamageImage> Images
        {
            get { return _images; }
            set
            {
                _images = value;
                OnPropertyChanged("Images");
            }
        }
        public int PhotoListHeight
        {
            get
            {
                if(Images.Count == 1)
                {
                    return PhotoListItemHeight + 16;
                }
                else if(Images.Count > 1)
                {
                    // Example: 3 photos give 80*3 + 16*2 + 16 = 288, and 1 photo gives 96 by
                    // either branch.
                    return (PhotoListItemHeight * Images.Count) + (16 * (Images.Count -1)) + 16;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                _photoListHeight = value;
                OnPropertyChanged("PhotoListHeight");
            }
        }
    }
}
