using ZaltaLio.Desktop.BL;
using ZaltaLio.Desktop.Utils;
using ZaltaLio.Desktop.ViewModel;
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ZaltaLio.Desktop.UC
{
    /// <summary>
    /// Logique d'interaction pour UpdateClient.xaml
    /// </summary>
    public partial class UpdateClient : UserControl
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The view model gives access to the window for resizing.
        /// </summary>
        private SharedViewModel _viewModel { get; set; }

        public UpdateClient(SharedViewModel sharedViewModel)
        {
            InitializeComponent();
            _viewModel = sharedViewModel;
            // The handler stays attached to the window after this control is left, so every
            // instance built keeps resizing the window on each activation.
            _viewModel.View.WindowActivated += Window_Activated;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // The update prompt needs a 430-pixel-high window; the height is set again on every
            // activation.
            _viewModel.View.SetHeight(430);
        }

        private void BYes_Click(object sender, RoutedEventArgs e)
        {
            logger.Info("Téléchargement et installation de la mise à jour");
            // Off the UI thread: the download and the signature check block until they end.
            Task.Run(() => new InstallerManager().DownloadAndInstallSync());
        }

        private void BNo_Click(object sender, RoutedEventArgs e)
        {
            // Returns to a new sync screen, as the diagnostic screen's back button does.
            _viewModel.Cc = new Sync(_viewModel);
        }
    }
}
