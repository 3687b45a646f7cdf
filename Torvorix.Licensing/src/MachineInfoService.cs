/*
 * Queries WMI for Win32_BaseBoard and returns the first board's serial number as the machine id.
 * If no board is found, it throws InvalidOperationException.
 */
using System;
using System.Management;

namespace Torvorix.Licensing
{
    public class MachineInfoService : IMachineInfo
    {
        #region Implementation of IMachineInfo

        public string GetMachineUniqueId()
        {
            var searcher = new ManagementObjectSearcher(@"Select * From Win32_BaseBoard");
            foreach (var mo in searcher.Get())
            {
                return mo["SerialNumber"].ToString();
            }
            throw new InvalidOperationException();
        }

        #endregion
    }
}
