/*
 * A view model with one string property, WPF, which starts as "WPF". Every assignment raises a
 * change notification through NotificationObject, even when the value is unchanged.
 */
namespace SmartCampus.Model
{
    class LoginModel : NotificationObject
    {
        private string _wpf = "WPF";

        public string WPF
        {
            set
            {               
                this._wpf = value;
                this.RaisePropertyChanged("WPF");
            }
            get
            {
                return this._wpf;
            }
        }
    }
}
