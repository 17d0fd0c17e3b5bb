/*
 * Hosts one screen at a time: SharedViewModel.Cc holds the current user control, and navigating
 * means replacing it, either here or from a screen through the shared view model. The constructor
 * must build the view model with this window as its IView before setting DataContext and the first
 * Sync screen, since screens reach the window through SharedViewModel.View. Window activation is
 * passed on as WindowActivated, so screens can react without holding the window. Startup also
 * writes the Outlook picture-sending options.
 */
using ZaltaLio.Desktop.UC;
using ZaltaLio.Desktop.Utils;
using ZaltaLio.Desktop.ViewModel;
using NLog;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZaltaLio.Desktop
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IView
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();


        public event EventHandler WindowActivated;

        private SharedViewModel _viewModel;

        public MainWindow()
        {
            this.InitializeComponent();
            _viewModel = new SharedViewModel(this);
            _viewModel.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.DataContext = _viewModel;
            _viewModel.Cc = new Sync(_viewModel);
            Helper.SetMandatoryKeys();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            logger.Info("Déplacement de la fenêtre");
            this.DragMove();
        }

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            logger.Info("Réduction de la fenêtre");
            // Hides the window: the program, its periodic sync and its update loop go on, and the
            // notification-area icon or the update toast shows it again.
            this.Hide();
        }

        private void BtDebug_Click(object sender, RoutedEventArgs e)
        {
            NavigateTo(new Diagnostic(_viewModel));
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            WindowActivated?.Invoke(this, e);
        }

        public void ShowWindow()
        {
            this.Show();
        }

        public void NavigateTo(UserControl uc)
        {
            // Setting Cc raises its change notice, so the bound content switches to uc and the
            // previous screen is dropped.
            _viewModel.Cc = uc;
        }

        public void SetHeight(int height)
        {
            this.Height = height;
        }
    }
}
