/*
 * Runs the backend, devices and front-end endpoints in one process over a shared LocalWire, so
 * tests can send messages and read the server's answers. Each instance gets a fresh settings
 * domain and drops the test database first. Endpoints are started on demand, each with Configure
 * and then Initialize. Send posts to the server queue and blocks until a response reaches the
 * client receiver. Dispose stops the endpoints and deletes the domain's settings folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Torvorix.Backend;
using Torvorix.Backend.Configuration;
using Torvorix.Backend.Core;
using Torvorix.Communication.Core.Communication;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Communication.Local;
using Torvorix.Configuration.Devices;
using Torvorix.Devices.Endpoint;
using Torvorix.Frontend;
using Unity;

namespace Torvorix.Tests
{
    /// <summary>
    /// One LocalWire with the server endpoint on a child container, as the Bootstrapper joins
    /// them, settings in a domain folder of its own and an emptied test database.
    /// </summary>
    public class TestStation : IDisposable
    {
        /// <summary>
        /// The TORVORIX_TEST_DB environment variable overrides the built-in local connection
        /// string.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("TORVORIX_TEST_DB")
            ?? "Host=127.0.0.1;Port=5432;Database=torvorix_tests;Username=torvorix;Password=torvorix";

        /// <summary>
        /// The receiver handler fills this collection and Send takes from it, which lets Send block
        /// until an answer arrives.
        /// </summary>
        private readonly BlockingCollection<ResponseMessage> _responses = new BlockingCollection<ResponseMessage>();
        /// <summary>
        /// Send puts the same name, "test-client", in ClientInfo.PartnerId.
        /// </summary>
        private readonly MessageLocalReceiver _client = new MessageLocalReceiver("test-client");
        private LocalServerEndpoint _server;
        private LocalFrontendEndpoint _frontend;
        private LocalDevicesEndpoint _devices;

        public TestStation()
        {
            // A new GUID per instance keeps settings apart from those of other stations.
            Domain = "TorvorixTest" + Guid.NewGuid().ToString("N");
            // Saving under ServerApp places the file in ServerFolder, whose parent Dispose
            // deletes.
            new DatabaseConfigurationManager(Domain, ServerApp).Save(new DatabaseConfiguration { ConnectionString = ConnectionString });
            using (var context = CreateContext())
            {
                // EnsureDeleted drops the test database so every station starts without data.
                context.Database.EnsureDeleted();
            }

            // Child containers resolve registrations from their parent, so every endpoint gets
            // this same wire.
            Container.RegisterInstance(Wire);
            _client.MessageReceived += text =>
            {
                // Messages that do not deserialize to a ResponseMessage are ignored.
                var response = MessageSerializer.Deserialize(text) as ResponseMessage;
                if (response != null)
                {
                    _responses.Add(response);
                }
            };
            // The handler is subscribed before the receiver is attached, so no answer can arrive
            // unhandled.
            Wire.InitializeReceiver(_client);
        }

        public const string ServerApp = "Torvorix.Backend";

        public string Domain { get; }

        public LocalWire Wire { get; } = new LocalWire();

        public IUnityContainer Container { get; } = new UnityContainer();

        public IUnityContainer ServerContainer { get; private set; }

        public string ServerFolder => new DatabaseConfigurationManager(Domain, ServerApp).ConfigFolder;

        public TestStation WithServerDevices(ServerDeviceConfiguration configuration)
        {
            new ServerDeviceConfigurationManager(Domain, ServerApp).Save(configuration);
            return this;
        }

        public TestStation StartServer()
        {
            // The child container keeps the server's registrations out of the main container,
            // which the front end uses. ServerContainer exposes it so tests can resolve from it.
            ServerContainer = Container.CreateChildContainer();
            _server = new LocalServerEndpoint(ServerContainer, Domain, ServerApp);
            _server.Configure();
            _server.Initialize();
            return this;
        }

        /// <summary>
        /// Starts the devices endpoint on a child container with the given devices, as the
        /// Bootstrapper does.
        /// </summary>
        public TestStation StartDevices(DeviceConfiguration configuration)
        {
            // Settings are saved before the endpoint is built, so Configure can find them.
            new DeviceConfigurationManager(Domain, "Torvorix.Devices").Save(configuration);
            _devices = new LocalDevicesEndpoint(Container.CreateChildContainer(), Domain, "Torvorix.Devices");
            _devices.Configure();
            _devices.Initialize();
            return this;
        }

        /// <summary>
        /// Starts the front end's endpoint on the main container, as the Bootstrapper does.
        /// </summary>
        public TestStation StartFrontend()
        {
            _frontend = new LocalFrontendEndpoint(Container, Domain, "Torvorix.Frontend.Basic.Application");
            _frontend.Configure();
            _frontend.Initialize();
            return this;
        }

        public TorvorixDbContext CreateContext() => new TorvorixDbContext(ConnectionString);

        /// <summary>
        /// Sends the message to the server as user "operator" and gives the answer's result.
        /// </summary>
        public object Send(MessageBase message)
        {
            // ClientInfo is overwritten on every call, whatever the caller set.
            message.ClientInfo = new ClientInfo { PartnerId = "test-client", Name = "operator" };
            Wire.SendMessage(QueueNames.Server, MessageSerializer.Serialize(message));
            ResponseMessage response;
            // Answers are not matched to requests, so only one request may be outstanding at a
            // time. A late answer to a timed-out call would be returned by the next Send.
            if (!_responses.TryTake(out response, TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("The server did not answer.");
            }

            if (response.Error != null)
            {
                // The server's error text becomes the exception message.
                throw new InvalidOperationException(response.Error);
            }

            return response.Result;
        }

        public void Dispose()
        {
            // Endpoints are disposed in the reverse of the usual start order, before the client
            // receiver is detached from the wire.
            _frontend?.Dispose();
            _devices?.Dispose();
            _server?.Dispose();
            Wire.DisposeReceiver(_client);
            // The parent of the server's config folder is the domain folder, and it is deleted
            // with everything in it.
            var domainFolder = Path.GetDirectoryName(ServerFolder);
            if (Directory.Exists(domainFolder))
            {
                Directory.Delete(domainFolder, true);
            }
        }
    }
}
