using Torvorix.Communication.Core.Messages;
using Torvorix.Devices.IOController.Interfaces;
using Torvorix.Frontend.Notifications.Enums;

namespace Torvorix.Devices.IOController.Interfaces
{
    public enum BarrierState { Down, Up }

    public enum TrafficState { Red, Green }
}

namespace Torvorix.Frontend.Notifications.Enums
{
    public enum DeviceConnectionStatus { Online, Disconnected }
}

namespace Torvorix.Frontend.Notifications
{
    /// <summary>
    /// A scale's weight in kilograms and its connection state.
    /// </summary>
    public class WeighingValueUpdatedNotification : MessageBase
    {
        public int DeviceId { get; set; }

        public decimal Value { get; set; }

        public DeviceConnectionStatus Status { get; set; }
    }

    /// <summary>
    /// The outputs of a station's IO controller.
    /// </summary>
    public class DeviceStateNotification : MessageBase
    {
        public int DeviceId { get; set; }

        public BarrierState BarrierState { get; set; }

        public TrafficState TrafficState { get; set; }
    }

    /// <summary>
    /// A code read by the barcode scanner.
    /// </summary>
    public class BarcodeScannedNotification : MessageBase
    {
        public string Code { get; set; }
    }
}

namespace Torvorix.Communication.Core.Messages
{
    /// <summary>
    /// Sets the barrier and the traffic light of the station's IO controller; a null state is
    /// left as it is. Answered with whether it worked.
    /// </summary>
    public class SetOutputsCommand : MessageBase
    {
        public int DeviceId { get; set; }

        public BarrierState? BarrierState { get; set; }

        public TrafficState? TrafficState { get; set; }
    }

    /// <summary>
    /// Asks the devices endpoint to send a DeviceStateNotification for every station.
    /// </summary>
    public class RequestOutputStatesCommand : MessageBase
    {
    }

    /// <summary>
    /// Starts or stops the scale's automatic workflow on the server.
    /// </summary>
    public class ChangeAutoModeCommand : MessageBase
    {
        public int DeviceId { get; set; }

        public bool AutoModeEnabled { get; set; }
    }

    public class IsStateMachineRunningQuery : MessageBase
    {
        public int DeviceId { get; set; }
    }
}
