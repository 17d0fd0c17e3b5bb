/*
 * Calls the service over HTTP for three purposes: fetching signature data, fetching application
 * parameters and sending an error report. Each call builds a ClientRequestDTO carrying the API
 * key, the given mail as UserName and the executing assembly's version. It serialises that object
 * to a UTF-8 JSON body and sends it with a new HttpClient limited to Constants.TIMEOUT seconds.
 * Results come back as ClientResultDTO, or null, and no method lets an exception from inside its
 * request escape to the caller. Nothing is shared between calls except the static logger.
 */
using NLog;
using ZaltaLio.Desktop.DTO;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Reflection;
using Newtonsoft.Json;
using ZaltaLio.Desktop.Utils;

namespace ZaltaLio.Desktop.BL
{
    public class WebRequestManager
    {
        #region Private field

        private static Logger logger = LogManager.GetCurrentClassLogger();
        public string AppData { get; set; }
        #endregion

        #region Public methods

        #region Constructor

        public WebRequestManager()
        {
        }
        #endregion

        // This is our call to our web service to get the banner
        public async Task<ClientResultDTO> GetBoostBannerSignature(string mail, string endpoint = null)
        {
            // Callers get null on any failure: timeout, network error, bad JSON or a non-success
            // status. The exception thrown for a non-success status is caught and logged by this
            // method's own catch, so it only skips deserialization.
            logger.Info("Récupération de la signature auprès du service ZaltaLio");
            ClientResultDTO infos = null;
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {

                    // The four-argument TimeSpan is days, hours, minutes, seconds, so a TIMEOUT of
                    // 30 gives a 30-second limit for the whole request.
                    httpClient.Timeout = new TimeSpan(0, 0, 0, Constants.TIMEOUT);
                    string uri = Helper.GetServiceUrl();
                    // Without an endpoint the POST goes to the bare service URL; with one, the
                    // endpoint is appended with no separator added.
                    if (endpoint != null)
                    {
                        uri = Helper.GetServiceUrl() + endpoint;
                    }
                    ClientRequestDTO clientRequestDTO = new ClientRequestDTO();
                    clientRequestDTO.ApiKey = Helper.GetApiKey();
                    clientRequestDTO.UserName = mail;
                    // Reports the version of the assembly containing this class, not that of the
                    // process entry assembly.
                    clientRequestDTO.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();


                    HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri);
                    // The body holds ApiKey, UserName and Version, with DiagnosticReport
                    // serialised as null since it is not set here.
                    httpRequestMessage.Content = new StringContent(JsonConvert.SerializeObject(clientRequestDTO), Encoding.UTF8, "application/json");

                    
                    logger.Info("Appel Web Service - UserName " + clientRequestDTO.UserName);
                    var response = await httpClient.SendAsync(httpRequestMessage);
                    if (response.IsSuccessStatusCode)
                    {
                        logger.Info("Appel Web Service OK");
                        infos = JsonConvert.DeserializeObject<ClientResultDTO>(await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        // A non-success status is written once through Helper.WriteLogMessage here
                        // and again by the logger in the catch below.
                        Helper.WriteLogMessage("Erreur de paramétrage");
                        throw new Exception(response.ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Erreur lors de l'appel Web Service");
            }
            return infos;

        }
        /// <summary>
        /// Follows the same steps as GetBoostBannerSignature and also returns null on any failure,
        /// but always targets the application-parameter endpoint.
        /// </summary>
        public async Task<ClientResultDTO> GetZaltaLioParameters(string mail)
        {
            logger.Info("Récupération de la signature auprès du service ZaltaLio");
            ClientResultDTO infos = null;
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {

                    httpClient.Timeout = new TimeSpan(0, 0, 0, Constants.TIMEOUT);
                    string uri = Helper.GetServiceUrl() + Constants.ENDPOINT_APPPARAM;
                    ClientRequestDTO clientRequestDTO = new ClientRequestDTO();
                    clientRequestDTO.ApiKey = Helper.GetApiKey();
                    clientRequestDTO.UserName = mail;
                    clientRequestDTO.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();


                    // Uses the OPTIONS method while still sending the JSON request body.
                    HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Options, uri);
                    httpRequestMessage.Content = new StringContent(JsonConvert.SerializeObject(clientRequestDTO), Encoding.UTF8, "application/json");


                    logger.Info("Appel Web Service - UserName " + clientRequestDTO.UserName);
                    var response = await httpClient.SendAsync(httpRequestMessage);
                    if (response.IsSuccessStatusCode)
                    {
                        logger.Info("Appel Web Service OK");
                        infos = JsonConvert.DeserializeObject<ClientResultDTO>(await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        Helper.WriteLogMessage("Erreur de paramétrage");
                        throw new Exception(response.ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Erreur lors de l'appel Web Service");
            }
            return infos;

        }

        /// <summary>
        /// Sends the exception as a diagnostic report; the returned task gives no sign of success,
        /// because failures are only logged.
        /// </summary>
        public async Task PostLog(Exception ex, string mail)
        {
            logger.Info("Envoi du log d'erreur");

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {

                    httpClient.Timeout = new TimeSpan(0, 0, 0, Constants.TIMEOUT);
                    string uri = Helper.GetServiceUrl() + Constants.ENDPOINT_LOG;
                    ClientRequestDTO clientRequestDTO = new ClientRequestDTO();
                    clientRequestDTO.ApiKey = Helper.GetApiKey();
                    clientRequestDTO.UserName = mail;
                    clientRequestDTO.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    // The exception is serialised to a JSON string and then embedded in the outer
                    // JSON body, so the report arrives as an escaped string field.
                    clientRequestDTO.DiagnosticReport = JsonConvert.SerializeObject(ex);
                   

                    HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri);
                    httpRequestMessage.Content = new StringContent(JsonConvert.SerializeObject(clientRequestDTO), Encoding.UTF8, "application/json");

                    logger.Info("Appel Web Service - UserName " + clientRequestDTO.UserName);

                    var response = await httpClient.SendAsync(httpRequestMessage);

                    // A non-success status is neither thrown nor logged as an error; only success
                    // leaves a log line.
                    if (response.IsSuccessStatusCode)
                    {
                        logger.Info("Appel Web Service OK");
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Erreur lors de l'appel Web Service");
            }

        }


        #endregion
    }
}
