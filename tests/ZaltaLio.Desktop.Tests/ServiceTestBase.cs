using Microsoft.Win32;
using SignatureService;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using ZaltaLio.Desktop.BL;
using ZaltaLio.Desktop.Utils;

// The tests share Mono's registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaltaLio.Desktop.Tests
{
    /// <summary>
    /// Clears the program's registry keys, starts the stand-in service on a free port of this
    /// machine, and sets ServiceUrl, ApiKey, Email and SignaturesFolder (a new folder).
    /// </summary>
    public abstract class ServiceTestBase : IDisposable
    {
        protected const string Alice = "alice@example.test";
        protected const string Bob = "bob@example.test";

        protected readonly StandInService Service;
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly SignatureManager Manager;

        protected ServiceTestBase()
        {
            ClearRegistry();
            Directory.CreateDirectory(Folder);
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            Service = new StandInService(address, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "service.json"));
            Set(Constants.REGISTRY_SERVICEURL, address);
            Set(Constants.REGISTRY_APIKEY, "demo-key");
            Set(Constants.REGISTRY_EMAIL, Alice);
            Set(Constants.REGISTRY_SIGNATURE_FOLDER, Folder);
            Manager = new SignatureManager();
        }

        protected Tenant Tenant => Service.Data.Tenants[0];

        /// <summary>
        /// As the sync screen runs it: off the UI thread, on the same SignatureManager each time.
        /// </summary>
        protected Task SyncAsync() => Task.Run(() => Manager.ManageSignature(new Progress<int>()));

        protected static void Set(string name, string value) =>
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, name, value, RegistryValueKind.String);

        protected static string Get(string name) =>
            RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, name);

        protected string SignaturePath(string name) => Path.Combine(Folder, name + ".htm");

        public void Dispose()
        {
            Service.Dispose();
            ClearRegistry();
            Directory.Delete(Folder, true);
        }

        private static void ClearRegistry()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Constants.REGISTRY_PATH_ZALTALIO, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Office", false);
            Registry.LocalMachine.DeleteSubKeyTree(Constants.REGISTRY_PATH_ZALTALIO, false);
        }
    }
}
