// Stand-in for the ParadoxReader library (reads Paradox .db tables), which no registry serves.
// It really reads the table: header, field descriptions and names, then the chain of data blocks.
// Alpha fields come back as strings; fields of other types as their raw bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ParadoxReader
{
    public class ParadoxRecord
    {
        public object[] DataValues;
    }

    public class ParadoxTable
    {
        public int FieldCount;
        public string[] FieldNames;
        private readonly byte[] Data;
        private readonly byte[] FieldTypes;
        private readonly byte[] FieldSizes;
        private readonly int RecordSize;
        private readonly int HeaderSize;
        private readonly int BlockSize;
        private readonly int FirstBlock;

        /// <summary>
        /// Opens the table file tableName.db in the folder dbPath (joined with the separator that dbPath uses).
        /// </summary>
        public ParadoxTable(string dbPath, string tableName)
        {
            string Separator = dbPath.Contains("\\") ? "\\" : Path.DirectorySeparatorChar.ToString();
            Data = File.ReadAllBytes(dbPath + Separator + tableName + ".db");
            RecordSize = BitConverter.ToUInt16(Data, 0x00);
            HeaderSize = BitConverter.ToUInt16(Data, 0x02);
            BlockSize = Data[0x05] * 1024;
            FirstBlock = BitConverter.ToUInt16(Data, 0x0E);
            FieldCount = BitConverter.ToUInt16(Data, 0x21);
            int Version = Data[0x39];

            int Pos = Version >= 5 ? 0x78 : 0x58;
            FieldTypes = new byte[FieldCount];
            FieldSizes = new byte[FieldCount];
            for (int i = 0; i < FieldCount; i++)
            {
                FieldTypes[i] = Data[Pos++];
                FieldSizes[i] = Data[Pos++];
            }
            Pos += 4 + FieldCount * 4 + (Version == 12 ? 261 : 79);
            FieldNames = new string[FieldCount];
            for (int i = 0; i < FieldCount; i++)
            {
                int End = Array.IndexOf(Data, (byte)0, Pos);
                FieldNames[i] = Encoding.ASCII.GetString(Data, Pos, End - Pos);
                Pos = End + 1;
            }
        }

        public IEnumerable<ParadoxRecord> Enumerate()
        {
            int Block = FirstBlock;
            while (Block != 0)
            {
                int Start = HeaderSize + (Block - 1) * BlockSize;
                int AddDataSize = BitConverter.ToInt16(Data, Start + 4);
                int Records = AddDataSize < 0 ? 0 : AddDataSize / RecordSize + 1;
                for (int r = 0; r < Records; r++)
                    yield return ReadRecord(Start + 6 + r * RecordSize);
                Block = BitConverter.ToUInt16(Data, Start);
            }
        }

        private ParadoxRecord ReadRecord(int Pos)
        {
            ParadoxRecord Record = new ParadoxRecord { DataValues = new object[FieldCount] };
            for (int i = 0; i < FieldCount; i++)
            {
                if (FieldTypes[i] == 0x01)
                {
                    int Length = 0;
                    while (Length < FieldSizes[i] && Data[Pos + Length] != 0)
                        Length++;
                    Record.DataValues[i] = Encoding.GetEncoding(437).GetString(Data, Pos, Length);
                }
                else
                {
                    byte[] Raw = new byte[FieldSizes[i]];
                    Array.Copy(Data, Pos, Raw, 0, Raw.Length);
                    Record.DataValues[i] = Raw;
                }
                Pos += FieldSizes[i];
            }
            return Record;
        }
    }
}
