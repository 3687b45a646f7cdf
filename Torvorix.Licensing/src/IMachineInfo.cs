/*
 * Supplies the identifier that licence keys are bound to.
 */
namespace Torvorix.Licensing
{
    public interface IMachineInfo
    {
        string GetMachineUniqueId();
    }
}
