/*
 * Holds a session's name and number as strings, raising PropertyChanged whenever either is set so
 * that data-bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SmartCampus.ClassInfo
{
    public class SessionInfo : INotifyPropertyChanged
    {
        private string _sessionname;
        private string _sessionnum;

        public string SessionName
        {
            get { return _sessionname; }
            // Notifies after storing, even if the value is unchanged; the literal must match the
            // property name.
            set { _sessionname = value; FirePropertyChanged("SessionName"); }
        }
        public string SessionNum
        {
            get { return _sessionnum; }
            set { _sessionnum = value; FirePropertyChanged("SessionNum"); }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual void FirePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so a setter only stores the value.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }  


    }
}
