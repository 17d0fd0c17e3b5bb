using NLog;
using System.Windows;

namespace ZaltaLio.Desktop
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept for the life of the program, so the icon stays in the notification area.
        /// </summary>
        private System.Windows.Forms.NotifyIcon _notifyIcon;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            logger.Info("Démarrage de l'application");
            var mainWindow = new MainWindow();
            MainWindow = mainWindow;
            mainWindow.Show();

            // A click on the icon shows the window again once its top button has hidden it.
            _notifyIcon = new System.Windows.Forms.NotifyIcon { Icon = Desktop.Properties.Resources.logo, Visible = true };
            _notifyIcon.Click += (sender, args) => mainWindow.ShowWindow();
        }
    }
}
