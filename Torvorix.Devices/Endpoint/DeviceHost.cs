/*
 * Forwards each line read from the barcode scanner as a BarcodeScannedNotification to the front
 * end's queue, which is named by the ClientInfo resolved from the container. Configure must be
 * called before Run; reading runs on a background thread until Stop cancels the token.
 */
using System.Threading;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Communication.Local;
using Torvorix.Configuration.Devices;
using Torvorix.Devices.Core.Communication;
using Torvorix.Frontend.Notifications;
using Torvorix.Logging;
using Unity;

namespace Torvorix.Devices.Endpoint
{
    /// <summary>
    /// Reads the codes of the barcode scanner and hands each one to the front end whose ClientInfo
    /// the container holds.
    /// </summary>
    public class DeviceHost
    {
        private readonly IUnityContainer _container;
        private readonly ILogger _logger;
        private readonly IDeviceConnectionFactory _connectionFactory;
        /// <summary>
        /// One token serves the host's whole life: once Stop has cancelled it, a later Run hands
        /// the reader a token that is already cancelled.
        /// </summary>
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private BarcodeScannerConfiguration _configuration;

        public DeviceHost(IUnityContainer container, ILogger logger, IDeviceConnectionFactory connectionFactory)
        {
            _container = container;
            _logger = logger;
            _connectionFactory = connectionFactory;
        }

        public void Configure(BarcodeScannerConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Starts reading; without a scanner connection in the settings nothing is read.
        /// </summary>
        public void Run()
        {
            if (_configuration?.ConnectionConfiguration == null)
            {
                return;
            }

            var wire = _container.Resolve<LocalWire>();
            var frontendQueue = _container.Resolve<ClientInfo>().PartnerId;
            // A background thread does not keep the process alive. The wire and the queue name are
            // resolved once, before the thread starts. A lost connection is only logged at debug
            // level, and e may be null there.
            new Thread(() => _connectionFactory.ReadLinesUntilStopped(_configuration.ConnectionConfiguration, _stop.Token,
                code => wire.SendMessage(frontendQueue, MessageSerializer.Serialize(new BarcodeScannedNotification { Code = code })),
                e => _logger.Debug("Barcode scanner connection lost: " + e?.Message)))
            { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _stop.Cancel();
        }
    }
}
