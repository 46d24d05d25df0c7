/*
 * Decodes fixed-layout binary records for units, their finishes, extras, polylines and file
 * headers from a seekable stream. The constructor peeks at the first 16-bit value as the file
 * version and rewinds, and every read method branches on that version to pick field widths and
 * padding. ReadUnit and ReadUnitHeader share GetRecordLength, so units are found by record number.
 * ReadUnit converts tap and shower bits in older files into option fields. Reads follow the stream
 * position, so callers either pass a record number or call methods in file order.
 */
using System.IO;
using System.Text;
using Microsoft.VisualBasic;

namespace LORDETRA
{
    public class CBinaryReader : BinaryReader
    {
        // this is a sub-class of System.IO.BinaryReader that adds functions
        // used repeatedly when reading the binary files

        // reading of extended units and finishes added for version 1.2
        protected short fileVersion;

        // constructor
        public CBinaryReader(System.IO.Stream fs) : base(fs)
        {
            // read version number (used to determine interpretation of other values)
            // then reset to start of file
            fileVersion = ReadInt16();
            BaseStream.Position = 0L;
        }

        // read unit definition
        internal modUnit.TUnit ReadUnit( long RecNo = -1L)
        {
            // Record numbers are one-based; zero or the default -1 skips the seek and reads
            // wherever the stream is. For example, version 10 with RecNo 3 seeks to (3-1)*400 =
            // 800.
            if (RecNo > 0L)
                // the BaseStream.Position is set to the beginning of the unit record
                BaseStream.Position = (RecNo - 1L) * GetRecordLength();

            var unit = new modUnit.TUnit();
            unit.Code = ReadByteString(15);
            unit.UserCode = ReadByteString(15);
            unit.Description = ReadByteString(50);
            unit.Width = ReadInt16();
            unit.Depth = ReadInt16();
            unit.Height = ReadInt16();
            unit.ExtraDim = ReadInt16();
            unit.Cost = new float[26];
            int i = 0;
            do
            {
                unit.Cost[i] = ReadSingle();
                i = i + 1;
            }
            while (i <= 25);
            unit.Price = ReadSingle();
            unit.Flags = ReadInt32();
            unit.File1 = ReadByteString(20);
            unit.Face1 = ReadByteString(10);
            unit.Face2 = ReadByteString(10);
            unit.DoorStyleIndex = ReadInt16();

            unit.Finish = ReadFinish();
            unit.FinishF = ReadFinish();

            // V1.2 only
            if (fileVersion >= 10)
            {
                unit.ExtraDim2 = ReadInt16();
                unit.ExtraDim3 = ReadInt16();
                unit.TapOption = ReadByte();
                unit.ShowerOption = ReadByte();
            }
            else if (fileVersion >= 9)
            {
                unit.ExtraDim2 = ReadInt16();
                unit.ExtraDim3 = ReadInt16();
                ReadBytes(6);
            }
            else
            {
                ReadBytes(10);
            }

            // convert from V1.0/1.1 flags to new TapOption
            if (fileVersion < 10)
            {
                if ((unit.Flags & modUnit.ufTAP_NONE) > 0)
                {
                    unit.TapOption = 0;
                }
                else if ((unit.Flags & modUnit.ufTAP_MM) > 0)
                {
                    unit.TapOption = 1;
                }
                else if ((unit.Flags & modUnit.ufTAP_DM) > 0)
                {
                    unit.TapOption = 3;
                }
                else
                {
                    unit.TapOption = 2;
                }
                unit.Flags = unit.Flags & ~ modUnit.ufTAP_NONE;
                unit.Flags = unit.Flags & ~ modUnit.ufTAP_MM;
                unit.Flags = unit.Flags & ~ modUnit.ufTAP_DM;

                // convert from V1.0/1.1 flags to new ShowerOption
                if ((unit.Flags & modUnit.ufSHOWER_NONE) > 0)
                {
                    unit.ShowerOption = 0;
                }
                else if ((unit.Flags & modUnit.ufSHOWER_ELECTRIC) > 0)
                {
                    unit.ShowerOption = 3;
                }
                else if ((unit.Flags & modUnit.ufSHOWER_EXPOSED) > 0)
                {
                    unit.ShowerOption = 2;
                }
                else
                {
                    unit.ShowerOption = 1;
                }
                unit.Flags = unit.Flags & ~ modUnit.ufSHOWER_NONE;
                unit.Flags = unit.Flags & ~ modUnit.ufSHOWER_ELECTRIC;
                unit.Flags = unit.Flags & ~ modUnit.ufSHOWER_EXPOSED;
            }

            return unit;
        }

        // read units file header
        internal CUnitList.THeader ReadUnitHeader()
        {
            var header = new CUnitList.THeader();
            header.FileVersion = ReadInt16();
            // Before version 10 there is no separate major version, so the file version doubles as
            // it.
            header.VerMajor = header.FileVersion;
            if (fileVersion >= 10)
            {
                header.VerMajor = ReadInt16(); // V1.2 only
            }
            header.VerMinor = ReadInt16();
            header.NumTypes = ReadInt16();
            // Ten categories of 19 bytes each (15 title, 2 start, 2 count) take 190 bytes.
            header.Categories = new CUnitList.TUnitSet[10];
            int n = 0;
            do
            {
                header.Categories[n].Title = ReadByteString(15);
                header.Categories[n].StartRec = ReadInt16();
                header.Categories[n].NumItems = ReadInt16();
                n = n + 1;
            }
            while (n <= 9);
            // unused bytes up to size of header (for compatibilty with later versions)
            if (fileVersion >= 10)
            {
                ReadBytes(202);
            }
            else
            {
                ReadBytes(104);
            }

            return header;
        }

        // read Extras definitions
        internal modMain.TExtra ReadExtra(long RecNo = -1L)
        {
            if (RecNo > 0L)
            {
                // Extras records are a fixed 80 bytes regardless of version: 15+50+4+2+9 = 80,
                // with the extras header occupying record 1.
                BaseStream.Position = (RecNo - 1L) * 80L;
            }

            modMain.TExtra extra;
            extra.Code = ReadByteString(15);
            extra.Description = ReadByteString(50);
            extra.Cost = ReadSingle();
            // Any nonzero stored value counts as a fixed cost.
            extra.FixedCost = ReadInt16() != 0;
            ReadBytes(9);
            return extra;
        }

        // read Extras file header
        internal CExtrasList.THeader ReadExtraHeader()
        {
            CExtrasList.THeader header;
            header.VerMajor = ReadInt16();
            header.VerMinor = ReadInt16();
            // unused bytes up to size of header (for compatibilty with later versions)
            ReadBytes(76);

            return header;
        }

        // read polyline definition
        internal modMain.TPolylineF ReadPolyline()
        {
            modMain.TPolylineF poly = new modMain.TPolylineF();
            poly.cPts = ReadInt32();
            // The 10 bytes after the point count are skipped unread.
            ReadBytes(10);
            // each point is stored as two doubles (16 bytes)
            long remaining = BaseStream.Length - BaseStream.Position;
            // The check relies on BaseStream supporting Length; a negative count, or one needing
            // more than the remaining bytes, throws before the array is allocated.
            if (poly.cPts < 0 || poly.cPts > remaining / 16L)
            {
                throw new InvalidDataException("Invalid polyline point count.");
            }
            poly.P = new System.Drawing.PointF[poly.cPts];
            {
                for (int n = 0; n <= poly.cPts - 1; n++)
                {
                    // Points are stored as doubles but narrowed to float, so precision beyond
                    // single is lost.
                    poly.P[n].X = (float)ReadDouble();
                    poly.P[n].Y = (float)ReadDouble();
                }
            }

            return poly;
        }

        // read finish definition
        internal modUnit.TFinish ReadFinish()
        {
            // A finish takes 76 bytes in version 10 and later (4+65+2+2+1+1+1) and 24 before
            // (4+16+2+1+1).
            modUnit.TFinish finish = new modUnit.TFinish();
            finish.Colour = ReadInt32();
            // texture reference for V1.2
            if (fileVersion >= 10)
            {
                finish.Texture = ReadByteString(65);
                finish.SpacingX = ReadInt16();
                finish.SpacingY = ReadInt16();
            }
            else
            {
                finish.Texture = ReadByteString(16);
                finish.SpacingX = ReadInt16();
                // Older files store one spacing, so it is used for both directions.
                finish.SpacingY = finish.SpacingX;
            }

            // bit map of reflections
            finish.Reflects = ReadByte();
            // rotate 90 degrees?
            finish.Rotated = ReadByte();
            // bricks/tiles offset
            if (fileVersion >= 10)
            {
                // Older files have no brick/tile byte, so BrickTile keeps its default.
                finish.BrickTile = ReadByte();
            }

            return finish;
        }

        internal string ReadByteString(int nbytes)
        {
            // reads nbytes as a string and trims excess blanks
            byte[] bbuf = new byte[nbytes];
            var sBuf = new StringBuilder();
            bbuf = ReadBytes(nbytes);
            int n;
            for (n = 0; n <= nbytes - 1; n++)
            {
                // Each byte becomes one character through Strings.Chr, one character per byte.
                sBuf.Append(Strings.Chr(bbuf[n]));
            }

            // Strings.Trim strips leading and trailing spaces, so space-padded fields come back
            // without padding.
            return Strings.Trim(sBuf.ToString());
        }

        // Returns file header record length (in bytes)

        internal short GetRecordLength()
        {
            // Each record length equals the header size read for that version, so record 1 spans
            // the header.
            return (short)(fileVersion >= 10 ? 400 : 300);
        }

    }

}
