/*
 * Handles the commands that turn a scale's automatic mode on or off and that ask whether it is on.
 * Turning it on registers a workflow in MeasurementStateMachineRegistry; on an OnRoad event, that
 * workflow sends a SetOutputsCommand to the devices queue over LocalWire. Turning it off removes
 * the workflow.
 */
using Torvorix.Backend.Core;
using Torvorix.Backend.StateMachine;
using Torvorix.Communication.Core.Communication;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Communication.Local;
using Torvorix.Devices.IOController.Interfaces;

namespace Torvorix.Backend
{
    /// <summary>
    /// Starts or stops the scale's workflow: while it runs, a vehicle on the road gets the
    /// barrier up and the green light at that station.
    /// </summary>
    public class ChangeAutoModeCommandHandler : CommandHandlerBase<ChangeAutoModeCommand>
    {
        private readonly MeasurementStateMachineRegistry _stateMachineRegistry;
        private readonly LocalWire _wire;

        public ChangeAutoModeCommandHandler(MeasurementStateMachineRegistry stateMachineRegistry, LocalWire wire)
        {
            _stateMachineRegistry = stateMachineRegistry;
            _wire = wire;
        }

        public override object Execute(IDbContext context, ChangeAutoModeCommand message, string partnerId)
        {
            if (!message.AutoModeEnabled)
            {
                _stateMachineRegistry.Stop(message.DeviceId);
                // Stop also runs when no workflow is registered, so a repeated disable command
                // still answers true.
                return true;
            }

            // Starting again replaces the earlier workflow for the device. The lambda runs later,
            // on whatever thread calls Fire, and takes the device id from the payload rather than
            // from this message.
            _stateMachineRegistry.Start(message.DeviceId, (measurementEvent, payload) =>
            {
                if (measurementEvent == MeasurementEvent.OnRoad)
                {
                    _wire.SendMessage(QueueNames.Devices, MessageSerializer.Serialize(new SetOutputsCommand
                    {
                        DeviceId = payload.AssignedWeightMeterDeviceId,
                        BarrierState = BarrierState.Up,
                        TrafficState = TrafficState.Green
                    }));
                }
            });
            return true;
        }
    }

    /// <summary>
    /// Answers true while a workflow is registered for the queried device, that is, between an
    /// enable command and a disable command.
    /// </summary>
    public class IsStateMachineRunningQueryHandler : CommandHandlerBase<IsStateMachineRunningQuery>
    {
        private readonly MeasurementStateMachineRegistry _stateMachineRegistry;

        public IsStateMachineRunningQueryHandler(MeasurementStateMachineRegistry stateMachineRegistry)
        {
            _stateMachineRegistry = stateMachineRegistry;
        }

        public override object Execute(IDbContext context, IsStateMachineRunningQuery message, string partnerId)
        {
            return _stateMachineRegistry.IsStateMachineRunning(message.DeviceId);
        }
    }
}
