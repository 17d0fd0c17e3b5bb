/*
 * Drives the sync screen: it reads the email and API key from the registry, writes them back as
 * the user edits them, and runs signature synchronization from a button and from a background
 * loop. The constructor fills the email and starts a first sync when one is known. If the shared
 * view model reports no task yet, it also starts the periodic loop and the update checker. Each
 * sync clears the status, runs the signature manager off the UI thread with progress sent to the
 * view model, then shows the last-sync message, color and icon. An integer flag keeps two syncs
 * from overlapping.
 */
using ZaltaLio.Desktop.BL;
using ZaltaLio.Desktop.ViewModel;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZaltaLio.Desktop.Utils;
using ZaltaLio.Desktop.Update;
using Microsoft.Win32;
using NLog;

namespace ZaltaLio.Desktop.UC
{
    /// <summary>
    /// Logique d'interaction pour Sync.xaml
    /// </summary>
    public partial class Sync : UserControl
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private SyncViewModel _viewModel = new SyncViewModel();
        private SignatureManager _signatureManager = new SignatureManager();
        private Sparkle _sparkle;
        /// <summary>
        /// 0 when idle, 1 while a sync runs; taken through Interlocked and cleared when
        /// SynchronizeSignature finishes.
        /// </summary>
        private int _syncRunning;

        /// <summary>
        /// Set only by the instance that starts the periodic loop; its token ends that loop's
        /// delays.
        /// </summary>
        public CancellationTokenSource TokenSource { get; set; }

        public Sync(SharedViewModel sharedViewModel)
        {
            logger.Info("Initialisation de l'écran");
            InitializeComponent();

            _viewModel.SharedViewModel = sharedViewModel;
            // Registry values are re-read on every window activation, so changes made outside this
            // screen show up, while this screen is in the window.
            _viewModel.SharedViewModel.View.WindowActivated += Window_Activated;
            Unloaded += (sender, e) => _viewModel.SharedViewModel.View.WindowActivated -= Window_Activated;
            // Removing before adding means a control that is unloaded and loaded again holds
            // exactly one handler.
            Loaded += (sender, e) => { _viewModel.SharedViewModel.View.WindowActivated -= Window_Activated; _viewModel.SharedViewModel.View.WindowActivated += Window_Activated; };
            this.DataContext = _viewModel;

            _viewModel.ErrorSync = "";

            ManageEmail();
            // Matches what ManageEmail stored, or stays empty when neither the registry nor Helper
            // gave an email.
            _viewModel.Email = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Email");
            if (!String.IsNullOrEmpty(_viewModel.Email))
            {
                // Not awaited, so the constructor returns while this first sync runs; the flag
                // keeps it from overlapping the loop or the button.
                SynchronizeSignature();
            }

            if (!_viewModel.SharedViewModel.TaskLaunched)
            {
                logger.Info("Déclenchement de la tâche asynchrone");
                TokenSource = new CancellationTokenSource();
                Task.Run(() => RunPeriodicGetSignature(TokenSource.Token));
                // One update loop for the program, started with the periodic sync, so a new sync
                // screen starts no other. The field's key is only loaded on activation, so the
                // key in force is read here.
                _sparkle = new Sparkle(Helper.GetServiceUrl() + Constants.ENDPOINT_VERSION, Helper.GetApiKey(), _viewModel.SharedViewModel);
                _sparkle.StartLoop(true, false, TimeSpan.FromHours(24));
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            _viewModel.SharedViewModel.ModeDiagnostic = Helper.GetDiagnosticMode();
            ManageRegistryInfo();
        }

        private async Task RunPeriodicGetSignature(CancellationToken token)
        {
            logger.Info("Démarrage de la tâche asynchrone");
            // Set from the background task, so only constructors that run after this point see the
            // loop as running.
            _viewModel.SharedViewModel.TaskLaunched = true;
            TimeSpan intervalStartup = TimeSpan.FromSeconds(3);
            int ttl = 0;
            int.TryParse(RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "TTL"), out ttl);
            // A missing, unparsable or zero TTL gives 180 minutes; a registry value of "60" gives
            // a 60-minute interval.
            ttl = ttl == 0 ? 180 : ttl;
            TimeSpan intervalWithMail = TimeSpan.FromMinutes(ttl);

            // With the default TTL, the first sync from this loop comes 3 seconds plus 180 minutes
            // after start.
            await Task.Delay(intervalStartup, token);
            while (!token.IsCancellationRequested)
            {
                logger.Info(string.Format("Traitement récurrent de récupération de signature - Intervalle {0}min", ttl));
                _viewModel.Email = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Email");

                await Task.Delay(intervalWithMail, token);
                // The email was read before the wait; this check sees whatever the view model
                // holds now, which window activation may also have refreshed.
                if (!String.IsNullOrEmpty(_viewModel.Email))
                {
                    await SynchronizeSignature();
                }
            }

        }

        private async void Synchroniser_Click(object sender, RoutedEventArgs e)
        {
            logger.Info("Synchronisation manuelle de la signature");
            await SynchronizeSignature();
        }

        private async Task SynchronizeSignature()
        {
            // The status is cleared even when the flag check below returns early.
            _viewModel.ErrorSync = "";
            _viewModel.Color = "Transparent";
            _viewModel.Icon = "";
            logger.Info("Synchronisation de la signature et gestion UI");

            // One sync at a time, from the button or the periodic loop: the flag is taken at once,
            // and a progress report that comes late cannot hold it.
            if (Interlocked.CompareExchange(ref _syncRunning, 1, 0) != 0)
            {
                return;
            }

            // Progress<T> posts each report to the synchronization context captured where it is
            // created.
            var progress = new Progress<int>(i => { _viewModel.SaveProgress = i; });

            // The signature work runs on the thread pool so the UI stays responsive while it
            // reports progress.
            await Task.Run(() => _signatureManager.ManageSignature(progress));
            _viewModel.LastSync = Helper.GetLastSyncMessage();

            _viewModel.Color = Helper.GetColor();
            _viewModel.Icon = Helper.GetIcon();

            _viewModel.SaveProgress = 0;
            // The flag is released only after the results are shown, so a new sync cannot start
            // during that step.
            _syncRunning = 0;
        }

        private void TbEmail_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            logger.Info("Fin de saisie de l'email");

            // The email is saved when the text box loses focus, not on each keystroke.
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Email",
                tbEmail.Text, RegistryValueKind.String);
        }

        private void PbUniqueId_PasswordChanged(object sender, RoutedEventArgs e)
        {
            logger.Info("Fin de saisie de l'identifiant unique");

            // Each change to the box is written straight to the per-user registry.
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "ApiKey",
                pbUniqueId.Password, RegistryValueKind.String);

        }

        private void ManageRegistryInfo()
        {
            logger.Info("Récupération des informations dans le registre");
            ManageApiKey();
            ManageEmail();
        }

        private void ManageApiKey()
        {
            // A machine-wide key hides the per-user field: the row goes to 0 and the window to
            // 350, while the else branch uses 80 and 430, a difference of exactly the row height.
            if (!String.IsNullOrEmpty(RegistryTools.ReadFromRegistry(RegistryMode.LocalMachine, "Software\\ZaltaLio", "ApiKey")))
            {
                _viewModel.IsApiKeyVisible = Visibility.Hidden;
                rdIdUnique.Height = new GridLength(0);
                _viewModel.SharedViewModel.View.SetHeight(350);
            }
            else
            {
                _viewModel.ApiKey = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "ApiKey");
                _viewModel.IsApiKeyVisible = Visibility.Visible;
                // Setting Password raises PasswordChanged, which writes this same value back to
                // the registry.
                pbUniqueId.Password = _viewModel.ApiKey;
                rdIdUnique.Height = new GridLength(80);
                _viewModel.SharedViewModel.View.SetHeight(430);
            }
        }

        private void ManageEmail()
        {
            // Helper is consulted only when the registry has no email, and a non-empty result is
            // saved so later reads find it.
            _viewModel.Email = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Email");
            if (String.IsNullOrEmpty(_viewModel.Email))
            {
                _viewModel.Email = Helper.GetEmail();
                if (!String.IsNullOrEmpty(_viewModel.Email))
                {
                    RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio",
                        "Email", _viewModel.Email, RegistryValueKind.String);
                }
            }
        }
    }

}
