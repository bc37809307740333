/*
 * ICommand whose behaviour comes from two public delegate fields. With no predicate, CanExecute
 * returns true, and with no action, Execute does nothing. Callers must call RaiseCanExecuteChanged
 * themselves so bound controls re-query CanExecute.
 */
using System;
using System.Windows.Input;

namespace SmartCampus
{
    class DelegateCommand: ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if(CanExecuteCommand!=null)
            {
                return CanExecuteCommand(parameter);
            }
            else
            {
                return true;
            }
        }

        public void Execute(object parameter)
        {
            if (ExecuteCommand != null)
                ExecuteCommand(parameter);
        }

        /// <summary>
        /// Nothing here raises the event automatically when the delegates change.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if(CanExecuteChanged!=null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public Action<object> ExecuteCommand = null;
        public Func<object, bool> CanExecuteCommand = null;
    }
}
