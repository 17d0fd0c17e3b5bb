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
            // The handler is released when this control leaves the window, and taken again if it
            // comes back, so a control that was left no longer resizes the window.
            _viewModel.View.WindowActivated += Window_Activated;
            Unloaded += (sender, e) => _viewModel.View.WindowActivated -= Window_Activated;
            Loaded += (sender, e) => { _viewModel.View.WindowActivated -= Window_Activated; _viewModel.View.WindowActivated += Window_Activated; };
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
