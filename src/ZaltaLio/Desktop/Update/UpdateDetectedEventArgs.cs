using ZaltaLio.Desktop.Update.DTO;
using System;

namespace ZaltaLio.Desktop.Update
{
    /// <summary>
    /// Update detected event args, with ApplicationConfig and LatestVersion property
    /// </summary>
    public class UpdateDetectedEventArgs : EventArgs
    {
        /// <summary>
        /// Application configuration of the application that started the update search
        /// </summary>
        public NetSparkleConfiguration ApplicationConfig;

        /// <summary>
        /// Latest version of the application according to the app cast
        /// </summary>
        public VersionDTO LatestVersion;
    }
}
