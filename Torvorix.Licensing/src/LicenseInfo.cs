/*
 * Licence result: its kind plus how many stations it allows.
 */
namespace Torvorix.Licensing
{
    public enum LicenseType { Full, Demo, None }

    public class LicenseInfo
    {
        public LicenseType Type { get; set; }

        public int StationCount { get; set; }
    }
}
