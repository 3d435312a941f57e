/*
 * Holds the title, message and button text that the alert popup binds to, and raises change
 * notifications when they are set. It also works out whether the message is HTML, and exposes that
 * flag and its opposite so the view can show one of two presentations.
 */
using System;
using System.Linq;

namespace ShopInspection.CustomViews
{
    public class CustomDisplayAlertViewModel : ViewModelBase
    {
        string title;
        string message;
        string ok;
        bool isHtml;

        public string Title { get => title; set { title = value; OnPropertyChanged("Title"); } }
        public string Message { get => message; set { message = value; OnPropertyChanged("Message"); } }
        public string Ok { get => ok; set { ok = value; OnPropertyChanged("Ok"); } }
        public bool IsHtml { get => isHtml; set { isHtml = value; OnPropertyChanged("IsHtml"); } }
        /// <summary>
        /// This is the inverse view of the same field, so setting IsNotHtml to true stores false in
        /// isHtml.
        /// </summary>
        public bool IsNotHtml { get => !isHtml; set { isHtml = !value; OnPropertyChanged("IsNotHtml"); } }

        public CustomDisplayAlertViewModel(string title, string message, string ok)
        {
            this.Title = title;
            this.Message = message;
            this.Ok = ok;
            // The check ignores case and looks for the tag anywhere in the text. For example,
            // "<HTML><body>Hi</body>" gives true, while "Hi there" gives false.
            IsHtml = Message.ToLower().Contains("<html>");
        }
    }
}
