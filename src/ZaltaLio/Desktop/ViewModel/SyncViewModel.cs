/*
 * State of the sync screen. Most text properties pass straight through to a SignatureProperties
 * object. A change notice is raised only when a value is set through this class, not when Props is
 * changed directly.
 */
using ZaltaLio.Desktop.Model;
using ZaltaLio.Desktop.Utils;
using System.Windows;

namespace ZaltaLio.Desktop.ViewModel
{
    public class SyncViewModel : BaseViewModel
    {
        private Visibility _isApiKeyVisible;
        private double _saveProgress;

        /// <summary>
        /// Email starts from the stored Email registry value, or an empty string when none is
        /// stored.
        /// </summary>
        public SyncViewModel()
        {
            Props = new SignatureProperties();
            Props.Email = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Email");
        }

        public Visibility IsApiKeyVisible
        {
            get { return _isApiKeyVisible; }
            set { _isApiKeyVisible = value; RaisePropertyChanged("IsApiKeyVisible"); }
        }

        public double SaveProgress
        {
            get { return _saveProgress; }
            set { _saveProgress = value; RaisePropertyChanged("SaveProgress"); }
        }

        public SignatureProperties Props { get; set; }

        public string Email
        {
            get { return Props.Email; }
            set { Props.Email = value; RaisePropertyChanged("Email");
            }
        }

        public string LastSync
        {
            get { return Props.LastSync; }
            set { Props.LastSync = value; RaisePropertyChanged("LastSync"); }
        }

        public string Icon
        {
            get { return Props.Icon; }
            set { Props.Icon = value; RaisePropertyChanged("Icon"); }
        }

        public string Color
        {
            get { return Props.Color; }
            set { Props.Color = value; RaisePropertyChanged("Color"); }
        }

        public string ApiKey
        {
            get { return Props.ApiKey; }
            set { Props.ApiKey = value; RaisePropertyChanged("ApiKey");
            }
        }

        /// <summary>
        /// Another name for LastSync: it reads and writes the same value and raises LastSync's
        /// change notice.
        /// </summary>
        public string ErrorSync {
            get { return Props.LastSync; }
            set { Props.LastSync = value; RaisePropertyChanged("LastSync"); }
        }
    }
}
