/*
 * Base class for view models that raises PropertyChanged with the property name a subclass passes
 * to RaisePropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelveRel
{
   [Notify]
   public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so subclasses can override it; with no subscribers nothing is raised.
        /// </summary>
        public virtual void RaisePropertyChanged(string fieldName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(fieldName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static void Raise() {
        }
    }
}
