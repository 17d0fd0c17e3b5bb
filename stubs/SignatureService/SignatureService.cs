// Stand-in for the signature service, for tests and tries on a machine without the real one.
// It answers only the calls that ZaltaLio Desktop makes, from a JSON data file (data/service.json)
// and the files in the folder "files" beside it.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SignatureService
{
    public class ServiceData
    {
        public List<Tenant> Tenants { get; set; }

        /// <summary>
        /// Releases with the VersionDTO fields; MsiLink is relative to the service's address.
        /// </summary>
        public List<JObject> Versions { get; set; }
    }

    public class Tenant
    {
        public string ApiKey { get; set; }

        /// <summary>
        /// ParamName and ParamValue pairs; "endpoint" is the path of the signatures request.
        /// </summary>
        public List<JObject> Parameters { get; set; }

        /// <summary>
        /// Signatures (Name, Template, TemplateLight) by address. "{ServiceUrl}" in a template
        /// stands for the service's address.
        /// </summary>
        public Dictionary<string, List<JObject>> Users { get; set; }

        public void SetParameter(string name, string value)
        {
            Parameters.RemoveAll(p => (string)p["ParamName"] == name);
            Parameters.Add(new JObject { ["ParamName"] = name, ["ParamValue"] = value });
        }

        internal string Endpoint => (string)Parameters.FirstOrDefault(p => (string)p["ParamName"] == "endpoint")?["ParamValue"];
    }

    public class StandInService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _filesFolder;

        /// <summary>
        /// The address it listens on, e.g. "http://127.0.0.1:8089/".
        /// </summary>
        public string Address { get; }

        public ServiceData Data { get; }

        /// <summary>
        /// The DiagnosticReport of each addins/log request, in the order received.
        /// </summary>
        public List<string> DiagnosticReports { get; } = new List<string>();

        public StandInService(string address, string dataFile)
        {
            Address = address;
            Data = JsonConvert.DeserializeObject<ServiceData>(File.ReadAllText(dataFile));
            _filesFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "files");
            _listener.Prefixes.Add(address);
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            JObject client = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
            string apiKey = (string)client["ApiKey"];
            Tenant tenant = Data.Tenants.FirstOrDefault(t => apiKey != null && t.ApiKey == apiKey);

            if (request.HttpMethod == "OPTIONS" && path == "addins/parameters/")
            {
                if (tenant == null) response.StatusCode = 401;
                else Write(response, new JObject { ["AppParams"] = new JArray(tenant.Parameters) });
            }
            else if (request.HttpMethod == "POST" && path == "addins/log")
            {
                lock (DiagnosticReports)
                {
                    DiagnosticReports.Add((string)client["DiagnosticReport"]);
                }
                Console.WriteLine("Log reçu de " + client["UserName"] + " : " + client["DiagnosticReport"]);
            }
            else if (request.HttpMethod == "GET" && path == "addins/versions/")
            {
                var versions = Data.Versions.Select(v =>
                {
                    var version = (JObject)v.DeepClone();
                    version["MsiLink"] = new Uri(new Uri(Address), (string)v["MsiLink"]).AbsoluteUri;
                    return version;
                });
                Write(response, new JArray(versions));
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("files/") && File.Exists(Path.Combine(_filesFolder, Path.GetFileName(path))))
            {
                byte[] content = File.ReadAllBytes(Path.Combine(_filesFolder, Path.GetFileName(path)));
                response.OutputStream.Write(content, 0, content.Length);
            }
            else if (request.HttpMethod == "POST" && Data.Tenants.Any(t => t.Endpoint == path))
            {
                if (tenant == null || tenant.Endpoint != path)
                {
                    response.StatusCode = 401;
                    return;
                }
                var signatures = ((string)client["UserName"] ?? string.Empty).Split(';')
                    .Where(tenant.Users.ContainsKey)
                    .SelectMany(address => tenant.Users[address])
                    .Select(s =>
                    {
                        var signature = (JObject)s.DeepClone();
                        foreach (var template in new[] { "Template", "TemplateLight" })
                        {
                            if (signature[template] != null && signature[template].Type == JTokenType.String)
                                signature[template] = ((string)signature[template]).Replace("{ServiceUrl}", Address);
                        }
                        return signature;
                    });
                Write(response, new JObject { ["Signatures"] = new JArray(signatures) });
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private static void Write(HttpListenerResponse response, JToken json)
        {
            byte[] content = Encoding.UTF8.GetBytes(json.ToString());
            response.ContentType = "application/json";
            response.OutputStream.Write(content, 0, content.Length);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    public static class Program
    {
        /// <summary>
        /// Arguments: the address to listen on and the data file, by default
        /// http://127.0.0.1:8089/ and data/service.json beside the program.
        /// </summary>
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8089/";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "service.json");
            using (new StandInService(address, dataFile))
            {
                Console.WriteLine("Service de signatures de remplacement à l'écoute sur " + address + " (" + dataFile + ")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
