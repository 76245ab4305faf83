// Stand-in for ElralinFM.FM_SET, the maker's reader of the scanner's setup file (elralin/setup.fil).
// It reads only the header, in this plain binary layout (little-endian):
//   offset 0: uint32 scanner id; offset 4: uint32 option code (OAC); offset 8: 8 bytes hardware id.
using System;
using System.IO;

namespace ElralinFM
{
    public struct SetupHeader
    {
        public uint scnr_id;
        public uint oac;
        public byte[] shid;
    }

    public class FM_SET
    {
        public SetupHeader setup;

        public bool LoadHeaderFromFile(string FileName)
        {
            if (!File.Exists(FileName))
                return false;
            byte[] Header = File.ReadAllBytes(FileName);
            if (Header.Length < 16)
                return false;
            setup.scnr_id = BitConverter.ToUInt32(Header, 0);
            setup.oac = BitConverter.ToUInt32(Header, 4);
            setup.shid = new byte[8];
            Array.Copy(Header, 8, setup.shid, 0, 8);
            return true;
        }

        /// <summary>
        /// The hardware id as hexadecimal text, its bytes joined by '-' when WithDashes is true.
        /// </summary>
        public string SHIDtoString(bool WithDashes)
        {
            string Text = BitConverter.ToString(setup.shid);
            return WithDashes ? Text : Text.Replace("-", "");
        }
    }
}
