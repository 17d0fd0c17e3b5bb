using NLog;
using System;
using System.Threading.Tasks;
using ZaltaLio.Desktop.BL;
using ZaltaLio.Desktop.UC;
using ZaltaLio.Desktop.Update.DTO;
using ZaltaLio.Desktop.ViewModel;

namespace ZaltaLio.Desktop.Update
{
    /// <summary>
    /// Background loop that asks the versions address for a newer version and, when there is
    /// one, shows the update prompt and its toast.
    /// </summary>
    public class Sparkle
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private SharedViewModel _sharedViewModel;
        private InstallerManager installerManager = new InstallerManager();

        public event LoopStartedOperation checkLoopStarted;
        public event LoopFinishedOperation checkLoopFinished;
        public event UpdateDetected updateDetected;

        #region Constructor

        /// <summary>
        /// The versions address needs no key: apiKey is not sent.
        /// </summary>
        public Sparkle(string versionsUrl, string apiKey, SharedViewModel sharedViewModel)
        {
            installerManager.VersionsUrl = versionsUrl;
            _sharedViewModel = sharedViewModel;
        }
        #endregion Constructor

        /// <summary>
        /// One check at once when doInitialCheck (forceInitialCheck: even when the last check is
        /// recent), then one every checkFrequency.
        /// </summary>
        public void StartLoop(bool doInitialCheck, bool forceInitialCheck, TimeSpan checkFrequency)
        {
            logger.Info("Démarrage de la boucle de mise à jour");
            Task.Run(async () =>
            {
                bool force = forceInitialCheck;
                if (!doInitialCheck)
                {
                    await Task.Delay(checkFrequency);
                }
                while (true)
                {
                    if (CheckForUpdate(force, checkFrequency))
                    {
                        ShowUpdate();
                    }
                    force = false;
                    await Task.Delay(checkFrequency);
                }
            });
        }

        /// <summary>
        /// Runs when CheckForUpdate is not "false" and the last check is older than
        /// checkFrequency, or when forced. True when a newer version, other than SkipThisVersion,
        /// is found.
        /// </summary>
        internal bool CheckForUpdate(bool force, TimeSpan checkFrequency)
        {
            var config = new NetSparkleConfiguration(null, true);
            if (!config.CheckForUpdate || (!force && config.LastCheckTime > DateTime.Now - checkFrequency))
            {
                return false;
            }

            logger.Info("Recherche d'une mise à jour");
            checkLoopStarted?.Invoke(this);
            bool updateRequired = installerManager.IsUpdateRequired(out VersionDTO latestVersion)
                && latestVersion.Version != config.SkipThisVersion;
            config.TouchCheckTime();
            checkLoopFinished?.Invoke(this, updateRequired);
            if (updateRequired)
            {
                updateDetected?.Invoke(this, new UpdateDetectedEventArgs { ApplicationConfig = config, LatestVersion = latestVersion });
            }
            return updateRequired;
        }

        /// <summary>
        /// On the UI thread: the update prompt in the main window, and the toast.
        /// </summary>
        private void ShowUpdate()
        {
            logger.Info("Affichage de la mise à jour disponible");
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _sharedViewModel.Cc = new UpdateClient(_sharedViewModel);
                new UpdateWindow(_sharedViewModel).Show();
            });
        }
    }
}
