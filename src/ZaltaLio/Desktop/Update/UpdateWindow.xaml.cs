/*
 * Drives a small notification window that the user can open from or dismiss. On load it moves
 * itself to the bottom-right corner of the work area and starts a timer that closes it after ten
 * seconds. The "see" handler shows the main view through the shared view model before closing,
 * while the ignore and close handlers only close the window. Each change of visibility fades the
 * opacity over two seconds, in or out depending on the new state.
 */
using ZaltaLio.Desktop.ViewModel;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ZaltaLio.Desktop.Update
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        #region Private fields
        private SharedViewModel _viewModel;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateWindow"/> class.
        /// </summary>
        /// <param name="viewModel">The shared view model.</param>
        public UpdateWindow(SharedViewModel viewModel)
        {
            InitializeComponent();
            this._viewModel = viewModel;
            // Subscribing here, before the first show, lets the first appearance fade in too.
            this.IsVisibleChanged += this.UpdateWindow_IsVisibleChanged;
        }
        #endregion Constructors
        #region Private methods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Rect workingArea = System.Windows.SystemParameters.WorkArea;
            // WorkArea excludes the taskbar, so with a right edge of 1920 and a width of 300 the
            // window's Left becomes 1620.
            this.Left = workingArea.Right - this.Width;
            this.Top = workingArea.Bottom - this.Height;
            StartCloseTimer();
        }

        private void StartCloseTimer()
        {
            // A new timer is created on each load, so its countdown starts from when the window is
            // positioned.
            var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            t.Tick += TimerTick;
            t.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            var timer = (DispatcherTimer)sender;
            timer.Stop();
            // Stopping and unsubscribing makes the timer fire once and lets it be released after
            // the window closes.
            timer.Tick -= TimerTick;
            this.Close();
        }

        private void BSee_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.View.ShowWindow();
            this.Close();
        }

        private void BIgnore_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UpdateWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var visibilityAnimation = new DoubleAnimation
            {
                From = this.IsVisible ? 0 : 1,
                To = this.IsVisible ? 1 : 0,
                Duration = TimeSpan.FromSeconds(2),
            };

            this.BeginAnimation(OpacityProperty, visibilityAnimation);
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion Private methods
    }
}
