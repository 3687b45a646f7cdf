/*
 * Contract between the dashboard and its backend. Three events push weighing values, device states
 * and scanned barcodes. The methods send device commands addressed by device id, with the
 * requested state given as a bool.
 */
using System;
using System.Threading.Tasks;
using Torvorix.Frontend.Notifications;

namespace Torvorix.Hmi.Dialogs.Dashboard.Services
{
    public interface IDashboardService
    {
        event Action<WeighingValueUpdatedNotification> WeighingValueUpdated;
        event Action<DeviceStateNotification> DeviceStatesUpdated;
        event Action<BarcodeScannedNotification> BarcodeScanned;

        Task<bool> ChangeAutoMode(int deviceId, bool autoModeEnabled);
        Task<bool> RaiseOrLeaveBarrier(int deviceId, bool barrierUp);
        Task<bool> TurnGreenOrRedLight(int deviceId, bool greenLightOn);
        Task<bool> IsStateMachineRunning(int deviceId);
        /// <summary>
        /// Unlike the methods above, it takes no device id and returns no result.
        /// </summary>
        Task RequestOutputStatesInfoAsync();

        /// <summary>
        /// Starts a two-step measurement at the scale with its weight in kilograms.
        /// </summary>
        Task CreateDoubleMeasurementWithQrCode(int deviceId, decimal measurement, string qrCode);
    }
}
