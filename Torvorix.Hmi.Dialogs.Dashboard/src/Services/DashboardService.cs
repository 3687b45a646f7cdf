/*
 * Gives the dashboard typed calls and events over the frontend message bridge. Output commands go
 * to the devices queue. Auto mode, state-machine queries and measurements go to the server's
 * default queue. Each call awaits the reply, and the boolean calls cast its result, so a result of
 * another type throws. Bridge notifications are sorted by type into three events; others are
 * ignored.
 */
using System;
using System.Threading.Tasks;
using Torvorix.Backend.Operations.Measurements.Commands;
using Torvorix.Communication.Core.Communication;
using Torvorix.Communication.Core.Messages;
using Torvorix.Devices.IOController.Interfaces;
using Torvorix.Frontend.Notifications;
using Torvorix.Hmi.Core.Communication;

namespace Torvorix.Hmi.Dialogs.Dashboard.Services
{
    /// <summary>
    /// Works the stations through the message bridge: outputs on the devices endpoint, auto mode
    /// on the server.
    /// </summary>
    public class DashboardService : IDashboardService
    {
        private readonly IFrontendMessageBridge _messageBridge;

        public DashboardService(IFrontendMessageBridge messageBridge)
        {
            _messageBridge = messageBridge;
            // Handlers run on whatever thread raises the bridge's notification, so UI subscribers
            // must marshal to the UI thread themselves.
            _messageBridge.NotificationReceived += notification =>
            {
                if (notification is WeighingValueUpdatedNotification weighingValue)
                {
                    WeighingValueUpdated?.Invoke(weighingValue);
                }
                else if (notification is DeviceStateNotification deviceState)
                {
                    DeviceStatesUpdated?.Invoke(deviceState);
                }
                else if (notification is BarcodeScannedNotification barcode)
                {
                    BarcodeScanned?.Invoke(barcode);
                }
            };
        }

        public event Action<WeighingValueUpdatedNotification> WeighingValueUpdated;

        public event Action<DeviceStateNotification> DeviceStatesUpdated;

        public event Action<BarcodeScannedNotification> BarcodeScanned;

        /// <summary>
        /// An error in the reply surfaces here as the InvalidOperationException thrown by
        /// SendAsync.
        /// </summary>
        public async Task<bool> ChangeAutoMode(int deviceId, bool autoModeEnabled) =>
            (bool)await _messageBridge.SendAsync(new ChangeAutoModeCommand { DeviceId = deviceId, AutoModeEnabled = autoModeEnabled });

        public async Task<bool> RaiseOrLeaveBarrier(int deviceId, bool barrierUp) =>
            (bool)await _messageBridge.SendAsync(new SetOutputsCommand { DeviceId = deviceId, BarrierState = barrierUp ? BarrierState.Up : BarrierState.Down }, QueueNames.Devices);

        public async Task<bool> TurnGreenOrRedLight(int deviceId, bool greenLightOn) =>
            (bool)await _messageBridge.SendAsync(new SetOutputsCommand { DeviceId = deviceId, TrafficState = greenLightOn ? TrafficState.Green : TrafficState.Red }, QueueNames.Devices);

        public async Task<bool> IsStateMachineRunning(int deviceId) =>
            (bool)await _messageBridge.SendAsync(new IsStateMachineRunningQuery { DeviceId = deviceId });

        /// <summary>
        /// Stamped with the UTC time at which the command is built.
        /// </summary>
        public Task CreateDoubleMeasurementWithQrCode(int deviceId, decimal measurement, string qrCode) =>
            _messageBridge.SendAsync(new CreateDoubleMeasurementWithQrCodeCommand { DeviceId = deviceId, Measurement = measurement, MeasurementDateUtc = DateTime.UtcNow, QrCode = qrCode });

        /// <summary>
        /// The reply is awaited, but its result is not used.
        /// </summary>
        public Task RequestOutputStatesInfoAsync() => _messageBridge.SendAsync(new RequestOutputStatesCommand(), QueueNames.Devices);
    }
}
