/*
 * Carries a single transfer progress value and raises PropertyChanged on every assignment, so a
 * bound progress indicator can follow it.
 */
using System.ComponentModel;

namespace SmartCampus.CustomControl
{
    public class TransferFile:INotifyPropertyChanged
    {
        private double _probar;

        public double Probar
        {
            get { return _probar; }
            // No range is enforced; any double assigned is stored and announced.
            set { _probar = value; FirePropertyChanged("Probar"); }
        } 


        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual void FirePropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }  
    }
}
