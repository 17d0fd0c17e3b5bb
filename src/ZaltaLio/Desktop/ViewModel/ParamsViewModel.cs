/*
 * Holds an API key and whether it may be edited. Each property raises its change notice when set,
 * so bound controls refresh.
 */
using ZaltaLio.Desktop.Model;
using ZaltaLio.Desktop.Utils;
using System.Windows;

namespace ZaltaLio.Desktop.ViewModel
{
    public class ParamsViewModel : BaseViewModel
    {
        private string _apiKey;
        public string ApiKey {
            get { return _apiKey; }
            set { _apiKey = value; RaisePropertyChanged("ApiKey"); }
        }

        private bool _canEditApiKey;
        public bool CanEditApiKey {
            get { return _canEditApiKey; }
            set { _canEditApiKey = value; RaisePropertyChanged("CanEditApiKey"); }
        }
    }
}
