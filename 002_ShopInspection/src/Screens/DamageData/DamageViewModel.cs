/*
 * Backs the damage screen with a canvas tap command, a detail-popup flag and a login-in-progress
 * flag for binding.
 */
using System;
using Xamarin.Forms;

namespace ShopInspection.DamageData
{
    public class DamageViewModel : ViewModelBase
    {
        bool _showDetailPopup;
        /// <summary>
        /// Each read builds a new Command that passes the tapped Point to OnCanvasTapped.
        /// </summary>
        public Command<Point> CanvasTappedCommand => new Command<Point>(p => OnCanvasTapped(p));

        /// <summary>
        /// Writes only the tap's X coordinate to the console.
        /// </summary>
        public void OnCanvasTapped(Point p)
        {
            System.Console.Write(p.X);
        }

        public bool ShowDetailPopup
        {
            set
            {
                _showDetailPopup = value;
                OnPropertyChanged("ShowDetailPopup");
            }
            get { return _showDetailPopup; }
        }
        bool _attemptingLogin;
        public bool AttemptingLogin
        {
            set
            {
                _attemptingLogin = value;
                OnPropertyChanged("AttemptingLogin");
            }
            get { return _attemptingLogin; }
        }
    }
}
