using System.ComponentModel;

namespace ZaltaLio.Desktop.ViewModel
{
    /// <summary>
    /// Change notification for the bindings, and the shared view model that lets a screen
    /// navigate.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public SharedViewModel SharedViewModel { get; set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
