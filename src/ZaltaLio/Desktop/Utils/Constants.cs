namespace ZaltaLio.Desktop.Utils
{
    /// <summary>
    /// Shared service addresses, registry names, signature naming and the parameter names the
    /// service sends.
    /// </summary>
    public static class Constants
    {
        // URLs
        public const string SERVICE_URL = "https://service.signature-hub.example/";
        /// <summary>
        /// The log, version and parameter endpoints, relative to the service address
        /// (Helper.GetServiceUrl: SERVICE_URL, or the ServiceUrl value when it is set).
        /// </summary>
        public const string ENDPOINT_LOG = "addins/log";
        public const string ENDPOINT_VERSION = "addins/versions/";
        public const string ENDPOINT_APPPARAM = "addins/parameters/";

        // Registry
        public const string REGISTRY_PATH_ZALTALIO = @"Software\ZaltaLio";
        /// <summary>
        /// Nested under REGISTRY_PATH_ZALTALIO, so a change to the root must be mirrored here.
        /// </summary>
        public const string REGISTRY_PATH_AUTOUPDATE = @"Software\ZaltaLio\ZaltaLio.Desktop\AutoUpdate";

        public const string REGISTRY_APIKEY = "ApiKey";
        public const string REGISTRY_TENANTID = "TenantId";
        /// <summary>
        /// Format string; {0} is filled in by callers.
        /// </summary>
        public const string REGISTRY_SIGNATURE_FORMAT = "Signature-{0}";
        public const string REGISTRY_MODIFIED = "Modified";
        public const string REGISTRY_TTL = "TTL";
        public const string REGISTRY_EMAIL = "Email";
        public const string REGISTRY_MODE = "Mode";
        public const string REGISTRY_SIGNATURES_LIST = "ListOfSignatures";
        public const string REGISTRY_SIGNATURES_LIGHT_LIST = "ListOfLightSignatures";
        public const string REGISTRY_SYNCED = "Synced";
        public const string REGISTRY_SIGNATURE_FOLDER = "SignaturesFolder";
        /// <summary>
        /// Replaces SERVICE_URL when set, e.g. "http://127.0.0.1:8089/" for the stand-in service.
        /// </summary>
        public const string REGISTRY_SERVICEURL = "ServiceUrl";

        // Auto-update
        public const string REGISTRY_CHECKFORUPDATE = "CheckForUpdate";
        public const string REGISTRY_DIAGNOSTICMODE = "DiagnosticMode";
        public const string REGISTRY_LASTCHECKTIME = "LastCheckTime";
        public const string REGISTRY_STARTONLOGON = "StartOnLogon";
        public const string REGISTRY_SKIPTHISVERSION = "SkipThisVersion";
        /// <summary>
        /// The publisher's DSA public key, as DSA.ToXmlString(false) writes it, beside the
        /// program. The repository ships none, so no update installs until the publisher's key is
        /// put there.
        /// </summary>
        public const string DSA_PUBLIC_KEY_FILE = "NetSparkle_DSA.pub";

        // Signature name
        public const string SIGNATURE_PREFIX = "Bmm-";
        /// <summary>
        /// Starts with SIGNATURE_PREFIX, so a prefix match on "Bmm-" also catches the light
        /// signatures.
        /// </summary>
        public const string SIGNATURE_PREFIX_LIGHT = "Bmm-Resp.-";
        public const string SIGNATURE_NAME_FORMAT = "Bmm-{0}";
        /// <summary>
        /// Relative path; it has to be joined to a base folder such as the application data folder.
        /// </summary>
        public const string SIGNATURE_PATH = @"\Microsoft\Signatures";
        public const string SIGNATURE_EMBEDDED = "Embedded";
        public const string SIGNATURE_LINKED = "Linked";

        // Timeout
        public const int TIMEOUT = 20;

        // Messages
        public const string MESSAGE_NO_SIGN = "Pas de signature affectée";
        /// <summary>
        /// These texts must match the strings SignatureManager writes, since it repeats them
        /// inline.
        /// </summary>
        public const string MESSAGE_NO_SYNC = "Aucune synchronisation effectuée";
        public const string MESSAGE_ERR_PARAM = "Erreur de paramétrage";
        public const string MESSAGE_ERR_AUTH = "Erreur de sécurité";
        public const string MESSAGE_ERR_DEFAULT_SIGN = "Erreur d'affectation de la signature par défaut";
        public const string MESSAGE_ERR_GENERAL = "Erreur générale";
        public const string MESSAGE_ERR_NO_API_KEY = "Clé de sécurité non définie !";
        public const string MESSAGE_ERR_NO_MAIL = "Adresse eMail vide !";

        // App Params

        public const string PARAM_AUTOUPDATE = "autoupdate";
        public const string PARAM_TTL = "ttl";
        public const string PARAM_DIAGNOSTICMODE = "diagnosticmode";
        public const string PARAM_MODE = "mode";
        public const string PARAM_FORCEUPDATE = "forceupdate";
        public const string PARAM_COPYRESPONSE = "copyresponse";
        public const string PARAM_FORCEDBREGISTRYUPDATE = "forcedbregistryupdate";
        public const string PARAM_FORCEUSER = "forceuser";
        /// <summary>
        /// The service's "strictbehavior" flag: with no signature assigned, local signatures and
        /// banners are deleted.
        /// </summary>
        public const string PARAM_FORCESIGNATUREDELETE = "strictbehavior";
    }
}
