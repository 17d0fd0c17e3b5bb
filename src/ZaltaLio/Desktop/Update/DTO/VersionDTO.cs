using System;

namespace ZaltaLio.Desktop.Update.DTO
{
    /// <summary>
    /// One published installer release, as returned by the versions service. Version must parse as
    /// a System.Version to be compared, and MsiLink is expected to end in a file name containing
    /// ".msi".
    /// </summary>
    public class VersionDTO
    {
        #region Properties

        public int Id { get; set; }

        /// <summary>
        /// version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// release date
        /// </summary>
        public DateTime Released { get; set; }

        /// <summary>
        /// DSA signature
        /// </summary>
        public string DsaSignature { get; set; }

        /// <summary>
        /// File length
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Release note link
        /// </summary>
        public string ReleaseNote { get; set; }

        /// <summary>
        /// Msi download link
        /// </summary>
        public string MsiLink { get; set; }

        /// <summary>
        /// Application name
        /// </summary>
        public string AppName { get; set; }

        public string AppVersionInstalled { get; set; }
        #endregion
    }
}
