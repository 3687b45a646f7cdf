/*
 * Holds, for each scale device id, the callback that acts on measurement events while automatic
 * mode is on. The auto-mode command handler calls Start and Stop. Fire takes a payload and runs
 * the callback of the payload's scale on the calling thread.
 */
using System;
using System.Collections.Concurrent;
using Torvorix.Backend.StateMachine.Payloads;

namespace Torvorix.Backend.StateMachine
{
    public enum MeasurementEvent { OnRoad }

    public interface IMeasurementStateMachineRegistry
    {
        /// <summary>
        /// Moves the workflow of the payload's scale on, if one runs for it.
        /// </summary>
        void Fire(MeasurementEvent measurementEvent, StateMachinePayloadBase payload);
    }

    /// <summary>
    /// Keeps one running workflow per scale.
    /// </summary>
    public class MeasurementStateMachineRegistry : IMeasurementStateMachineRegistry
    {
        private readonly ConcurrentDictionary<int, Action<MeasurementEvent, StateMachinePayloadBase>> _workflows =
            new ConcurrentDictionary<int, Action<MeasurementEvent, StateMachinePayloadBase>>();

        public void Start(int deviceId, Action<MeasurementEvent, StateMachinePayloadBase> workflow)
        {
            // Assigning through the indexer replaces any workflow already started for the device.
            _workflows[deviceId] = workflow;
        }

        public void Stop(int deviceId)
        {
            Action<MeasurementEvent, StateMachinePayloadBase> workflow;
            // Removing an id that has no workflow does nothing.
            _workflows.TryRemove(deviceId, out workflow);
        }

        public bool IsStateMachineRunning(int deviceId) => _workflows.ContainsKey(deviceId);

        public void Fire(MeasurementEvent measurementEvent, StateMachinePayloadBase payload)
        {
            Action<MeasurementEvent, StateMachinePayloadBase> workflow;
            // Events for a scale with no workflow are dropped silently.
            if (_workflows.TryGetValue(payload.AssignedWeightMeterDeviceId, out workflow))
            {
                workflow(measurementEvent, payload);
            }
        }
    }
}
