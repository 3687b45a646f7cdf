/*
 * Runs the server, the device layer and the front end of a test station against TCP stubs for a
 * scale, an IO controller and a barcode scanner. It checks device traffic in both directions
 * through the front end's message bridge. Every notification the bridge raises is queued in
 * _notifications. Next<T> waits for the first notification of a given type and drops the others,
 * and Eventually polls a condition for effects that raise no notification. SetOutputs sends output
 * commands to the devices queue, where a null state leaves that output as it is.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Torvorix.Backend.Operations.Measurements.Commands;
using Torvorix.Communication.Core.Communication;
using Torvorix.Communication.Core.Messages;
using Torvorix.Configuration.Devices;
using Torvorix.Configuration.Devices.Connection;
using Torvorix.Devices.Core.Communication;
using Torvorix.Devices.Endpoint;
using Torvorix.Devices.IOController.Interfaces;
using Torvorix.Frontend.Notifications;
using Torvorix.Frontend.Notifications.Enums;
using Torvorix.Hmi.Core.Communication;
using Torvorix.Logging;
using Torvorix.Stubs.Devices;
using Unity;
using Xunit;

namespace Torvorix.Tests.Devices
{
    public class DevicesTests : IDisposable
    {
        private readonly SendingDeviceStub _scale = new SendingDeviceStub();
        private readonly IoControllerStub _ioController = new IoControllerStub();
        private readonly SendingDeviceStub _scanner = new SendingDeviceStub();
        private readonly TestStation _station = new TestStation();
        private readonly BlockingCollection<MessageBase> _notifications = new BlockingCollection<MessageBase>();
        private readonly DeviceConfiguration _configuration;
        private readonly IFrontendMessageBridge _bridge;

        public DevicesTests()
        {
            // Each device points at its stub's local port. The scale and the IO controller both
            // get id 1, the id the tests address.
            _configuration = new DeviceConfiguration
            {
                Scales = { new DeviceConnection { Id = 1, ConnectionConfiguration = Local(_scale) } },
                IOControllers = { new DeviceConnection { Id = 1, ConnectionConfiguration = Local(_ioController) } },
                BarcodeScanner = { ConnectionConfiguration = Local(_scanner) }
            };
            _station.StartServer().StartDevices(_configuration).StartFrontend();
            _bridge = _station.Container.Resolve<IFrontendMessageBridge>();
            _bridge.NotificationReceived += _notifications.Add;
        }

        public void Dispose()
        {
            // The station is disposed before the stubs it is connected to.
            _station.Dispose();
            _scale.Dispose();
            _ioController.Dispose();
            _scanner.Dispose();
        }

        private static TcpConnectionConfiguration Local(TcpDeviceStub stub) => new TcpConnectionConfiguration { Host = "127.0.0.1", Port = stub.Port };

        private T Next<T>() where T : MessageBase
        {
            MessageBase notification;
            // Each TryTake waits up to 10 seconds, so unrelated notifications keep the loop going.
            // It throws only after 10 seconds pass with no notification at all.
            while (_notifications.TryTake(out notification, TimeSpan.FromSeconds(10)))
            {
                if (notification is T)
                {
                    return (T)notification;
                }
            }

            throw new TimeoutException(typeof(T).Name + " did not arrive.");
        }

        private static async Task<bool> Eventually(Func<bool> condition, double seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                await Task.Delay(50);
            }

            // The condition is checked once more after the loop, so a change right at the deadline
            // still counts and the caller gets the final state.
            return condition();
        }

        private Task<object> SetOutputs(int deviceId, BarrierState? barrier, TrafficState? light) =>
            _bridge.SendAsync(new SetOutputsCommand { DeviceId = deviceId, BarrierState = barrier, TrafficState = light }, QueueNames.Devices);

        [Fact]
        public async Task WeightAndOutputStatesReachTheFrontEnd()
        {
            await _bridge.SendAsync(new RequestOutputStatesCommand(), QueueNames.Devices);
            var state = Next<DeviceStateNotification>();
            // Before any command, the IO controller reports the barrier down and the light red.
            Assert.Equal(new object[] { 1, BarrierState.Down, TrafficState.Red }, new object[] { state.DeviceId, state.BarrierState, state.TrafficState });

            _scale.Send("15200");
            var weight = Next<WeighingValueUpdatedNotification>();
            // The scale stub's text "15200" arrives as the decimal 15200, with the scale online.
            Assert.Equal(new object[] { 1, 15200m, DeviceConnectionStatus.Online }, new object[] { weight.DeviceId, weight.Value, weight.Status });
        }

        [Fact]
        public async Task BarrierAndLightsAreSetByHand()
        {
            // Setting only the barrier leaves the light red, as the next state notification shows.
            Assert.Equal(true, await SetOutputs(1, BarrierState.Up, null));
            Assert.Equal(TrafficState.Red, Next<DeviceStateNotification>().TrafficState);
            Assert.Equal("Up", _ioController.Barrier);
            Assert.Equal(true, await SetOutputs(1, null, TrafficState.Green));
            Assert.Equal("Green", _ioController.Light);
            Assert.Equal(true, await SetOutputs(1, BarrierState.Down, TrafficState.Red));
            Assert.Equal(new[] { "Down", "Red" }, new[] { _ioController.Barrier, _ioController.Light });
            // Device 9 is not configured, so the command answers false.
            Assert.Equal(false, await SetOutputs(9, BarrierState.Up, null));
        }

        [Fact]
        public async Task AutoModeLetsTheVehicleOffOnlyWhileItRuns()
        {
            // Turning auto mode on starts the state machine of device 1.
            Assert.Equal(true, await _bridge.SendAsync(new ChangeAutoModeCommand { DeviceId = 1, AutoModeEnabled = true }));
            Assert.Equal(true, await _bridge.SendAsync(new IsStateMachineRunningQuery { DeviceId = 1 }));

            await _bridge.SendAsync(new CreateDoubleMeasurementCommand { DeviceId = 1, Measurement = 15200, MeasurementDateUtc = DateTime.UtcNow });
            // With auto mode on, a measurement makes the IO controller raise the barrier and
            // switch the light to green.
            Assert.True(await Eventually(() => _ioController.Barrier == "Up" && _ioController.Light == "Green"));

            await _bridge.SendAsync(new ChangeAutoModeCommand { DeviceId = 1, AutoModeEnabled = false });
            Assert.Equal(false, await _bridge.SendAsync(new IsStateMachineRunningQuery { DeviceId = 1 }));
            // With auto mode off, the outputs are put back by hand, and a new measurement must
            // then leave the barrier down for a whole second.
            await SetOutputs(1, BarrierState.Down, TrafficState.Red);
            await _bridge.SendAsync(new CreateDoubleMeasurementCommand { DeviceId = 1, Measurement = 9000, MeasurementDateUtc = DateTime.UtcNow });
            Assert.False(await Eventually(() => _ioController.Barrier == "Up", 1));
        }

        [Fact]
        public void ScannedCodeReachesTheFrontEnd()
        {
            // Builds a separate host from the station container and configures it with the scanner
            // alone. The finally block stops it even when the assertion fails.
            var host = new DeviceHost(_station.Container, _station.Container.Resolve<ILogger>(), new DeviceConnectionFactory());
            host.Configure(_configuration.BarcodeScanner);
            host.Run();
            try
            {
                _scanner.Send("QR-0042");
                Assert.Equal("QR-0042", Next<BarcodeScannedNotification>().Code);
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
