/*
 * Shared base for view models whose setters raise PropertyChanged so bound views refresh. The
 * constructor seeds READ_ONLY from the global read-only mode and TextColor from a new Label's
 * default text color. FontSize always reads the global constant. Its setter ignores the value and
 * only raises a notification, so assigning it makes bindings re-read the constant.
 */
using TordeRa;
using ShopInspection.Globals;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ShopInspection
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        private bool _readOnly;
        public bool READ_ONLY
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                OnPropertyChanged("READ_ONLY");
            }
        }
        private Color _textColor;
        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        public double FontSize
        {
            get { return Constants.FONT_SIZE; }
            set { OnPropertyChanged("FontSize"); }
        }

        public ViewModelBase()
        {
            READ_ONLY = Constants.READ_ONLY_MODE;
            var lb = new Label();
            TextColor = lb.TextColor;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
