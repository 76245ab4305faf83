// Stand-in for TelroTor.OACTools, the maker's option-code (OAC) decoder, which is not part of this source.
// It enables no option: OACOptions always returns 0, so the licence check (option 128) always refuses,
// as on a scanner without that option.
namespace TelroTor
{
    public static class OACTools
    {
        public static uint OACOptions(uint scnr_id, string shid, uint oac)
        {
            return 0u;
        }
    }
}
