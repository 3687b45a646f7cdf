/*
 * Base of workflow payloads; its device id selects the scale's workflow.
 */
namespace Torvorix.Backend.StateMachine.Payloads
{
    public class StateMachinePayloadBase
    {
        public int AssignedWeightMeterDeviceId { get; set; }
    }
}
