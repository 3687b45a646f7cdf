/*
 * Runs the devices side of the system on the devices queue. Initialize starts one background
 * thread per scale that turns each line into a weight notification. Each incoming message
 * subscribes its sender, may set a station's barrier and light, and triggers a read-back of output
 * states that goes to all subscribers. IO controller connections are opened on first use, kept in
 * a dictionary and reopened after a failure; a single lock serializes every command and its
 * answer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Torvorix.Communication.Core.Communication;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Communication.Local;
using Torvorix.Configuration.Devices;
using Torvorix.Devices.Core.Communication;
using Torvorix.Devices.IOController.Interfaces;
using Torvorix.Frontend.Notifications;
using Torvorix.Frontend.Notifications.Enums;
using Torvorix.Logging;
using Unity;

namespace Torvorix.Devices.Endpoint
{
    /// <summary>
    /// The devices side: reports each scale's weight and each station's outputs to the partners
    /// that have written to its LocalWire queue, and sets the outputs on request.
    /// </summary>
    /// <remarks>
    /// An IO controller answers "SET BARRIER Up|Down" and "SET LIGHT Green|Red" with "OK", and
    /// "GET" with its barrier and light, e.g. "Up Green". A scale sends its weight in kilograms,
    /// one reading a line.
    /// </remarks>
    public class LocalDevicesEndpoint : IDisposable
    {
        private readonly IUnityContainer _container;
        private readonly string _domainName;
        private readonly string _appName;
        /// <summary>
        /// Used as a concurrent set of partner ids: only the keys are read, and a partner stays
        /// subscribed once it has sent any message that carries ClientInfo.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _subscribers = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// Guarded by locking on itself, both in Call and in Dispose.
        /// </summary>
        private readonly Dictionary<int, IDeviceConnection> _ioControllers = new Dictionary<int, IDeviceConnection>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private DeviceConfiguration _configuration;
        private IDeviceConnectionFactory _connectionFactory;
        private ILogger _logger;
        private LocalWire _wire;
        private MessageLocalReceiver _receiver;

        public LocalDevicesEndpoint(IUnityContainer container, string domainName, string appName)
        {
            _container = container;
            _domainName = domainName;
            _appName = appName;
        }

        public void Configure()
        {
            // Configure must run before Initialize, which reads the scales and IO controllers from
            // this configuration.
            _configuration = new DeviceConfigurationManager(_domainName, _appName).Load();
            _connectionFactory = new DeviceConnectionFactory();
            _logger = new Log4NetLogger(_appName);
            _container.RegisterInstance(_logger);
            _container.RegisterInstance(_connectionFactory);
            _container.RegisterInstance(_configuration.BarcodeScanner);
        }

        public void Initialize()
        {
            _wire = _container.Resolve<LocalWire>();
            _receiver = new MessageLocalReceiver(QueueNames.Devices);
            _receiver.MessageReceived += OnMessageReceived;
            _wire.InitializeReceiver(_receiver);

            foreach (var scale in _configuration.Scales)
            {
                // Each thread captures its own scale, because a foreach variable is new in every
                // iteration. A reading such as "1234.5" is parsed with the invariant culture, so
                // the dot is always the decimal separator; a lost connection sends a Disconnected
                // status for that scale.
                new Thread(() => _connectionFactory.ReadLinesUntilStopped(scale.ConnectionConfiguration, _stop.Token,
                    line => Notify(new WeighingValueUpdatedNotification { DeviceId = scale.Id, Value = decimal.Parse(line, CultureInfo.InvariantCulture) }),
                    e => Notify(new WeighingValueUpdatedNotification { DeviceId = scale.Id, Status = DeviceConnectionStatus.Disconnected })))
                { IsBackground = true }.Start();
            }
        }

        public void Dispose()
        {
            // Cancelling first stops the scale readers before the receiver and the IO connections
            // are released.
            _stop.Cancel();
            if (_receiver != null)
            {
                _wire.DisposeReceiver(_receiver);
            }

            lock (_ioControllers)
            {
                foreach (var connection in _ioControllers.Values)
                {
                    connection.Dispose();
                }
            }
        }

        private void OnMessageReceived(string text)
        {
            var message = MessageSerializer.Deserialize(text);
            // Any message with ClientInfo subscribes its sender to all later notifications.
            if (message.ClientInfo != null)
            {
                _subscribers[message.ClientInfo.PartnerId] = true;
            }

            object result = null;
            var setOutputs = message as SetOutputsCommand;
            if (setOutputs != null)
            {
                result = SetOutputs(setOutputs);
            }

            // Messages without ClientInfo get no response, but their outputs are still set and
            // their states still reported.
            if (message.ClientInfo != null)
            {
                _wire.SendMessage(message.ClientInfo.PartnerId, MessageSerializer.Serialize(new ResponseMessage { RequestId = message.Id, Result = result }));
            }

            // A SetOutputsCommand reads back only its own station, a RequestOutputStatesCommand
            // reads back every configured IO controller, and any other message reads back none.
            var deviceIds = setOutputs != null ? new[] { setOutputs.DeviceId }
                : message is RequestOutputStatesCommand ? _configuration.IOControllers.Select(c => c.Id).ToArray() : new int[0];
            foreach (var deviceId in deviceIds)
            {
                // An answer such as "Up Green" splits into barrier Up and light Green; an
                // unreachable controller gives null and no notification.
                var state = Call(deviceId, "GET")?.Split(' ');
                if (state != null)
                {
                    Notify(new DeviceStateNotification
                    {
                        DeviceId = deviceId,
                        BarrierState = (BarrierState)Enum.Parse(typeof(BarrierState), state[0]),
                        TrafficState = (TrafficState)Enum.Parse(typeof(TrafficState), state[1])
                    });
                }
            }
        }

        private bool SetOutputs(SetOutputsCommand command)
        {
            // A null state is left unchanged. The barrier is set first, and the light only if the
            // barrier answered OK. The result is true when every requested output answered OK, so
            // a command with neither state gives true. The enum's name forms the line, for example
            // "SET BARRIER Up".
            return (command.BarrierState == null || Call(command.DeviceId, "SET BARRIER " + command.BarrierState) == "OK")
                   && (command.TrafficState == null || Call(command.DeviceId, "SET LIGHT " + command.TrafficState) == "OK");
        }

        /// <summary>
        /// Sends the line to the station's IO controller and gives its answer, or null when the
        /// controller cannot be reached.
        /// </summary>
        private string Call(int deviceId, string line)
        {
            // The lock keeps each written line paired with its answer and guards the dictionary,
            // which Dispose also walks.
            lock (_ioControllers)
            {
                IDeviceConnection connection;
                try
                {
                    if (!_ioControllers.TryGetValue(deviceId, out connection))
                    {
                        var configuration = _configuration.IOControllers.FirstOrDefault(c => c.Id == deviceId);
                        // An id with no IO controller in the configuration gives null without any
                        // log entry.
                        if (configuration == null)
                        {
                            return null;
                        }

                        connection = _ioControllers[deviceId] = _connectionFactory.Connect(configuration.ConnectionConfiguration);
                    }

                    connection.WriteLine(line);
                    return connection.ReadLine();
                }
                catch (Exception e)
                {
                    _logger.Error($"IO controller {deviceId} did not answer: {e.Message}");
                    // A failed connection is closed and forgotten, so the next call to this
                    // station connects anew.
                    if (_ioControllers.TryGetValue(deviceId, out connection))
                    {
                        connection.Dispose();
                        _ioControllers.Remove(deviceId);
                    }

                    return null;
                }
            }
        }

        private void Notify(MessageBase notification)
        {
            // The notification is serialized once and sent to each subscriber; it is called both
            // from the scale threads and from the receiver, which the concurrent dictionary
            // allows.
            var text = MessageSerializer.Serialize(notification);
            foreach (var partnerId in _subscribers.Keys)
            {
                _wire.SendMessage(partnerId, text);
            }
        }
    }
}
