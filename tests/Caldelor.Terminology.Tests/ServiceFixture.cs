/*
 * Shared by every test class in the "service" collection, so they all use one server and one
 * environment setting. Service builds a TaasService with default credentials, and each test
 * overrides only the one it needs.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Caldelor.Terminology.Stubs;
using Xunit;

namespace Caldelor.Terminology.Tests
{
    /// <summary>
    /// Starts the stand-in service on a free loopback port with its data.xml and points the
    /// library at it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private readonly TermServer _server;

        public ServiceFixture()
        {
            // Binding port 0 makes the system choose a free port, and the probe is stopped so the
            // server can bind that same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new TermServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"));
            _server.Start();
            Environment.SetEnvironmentVariable("TERMINOLOGY_SERVICE_URL", "http://127.0.0.1:" + port + "/");
        }

        public static TaasService Service(string password = "secret", string token = "key-anna", string username = "translator")
        {
            return new TaasService(new Settings { Username = username, Password = password, Token = token });
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
