/*
 * Base class that gives view models INotifyPropertyChanged. Subclasses pass the property name as a
 * string, and raising an event with no handler attached does nothing.
 */
using System.ComponentModel;

namespace SLMConfiguration.ViewModel
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
