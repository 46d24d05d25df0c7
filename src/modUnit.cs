/*
 * Describes catalogue items as TUnit values, each with a code string, bit flags in Flags,
 * dimensions, face names and finishes. TUnit's methods classify an item by exact case-insensitive
 * matches on Code, Face1 or File1, by prefix tests, and by flag bits. ShowPlinth and ShowLegs also
 * read the shared modMain.Room settings, so their result can change when the room changes even if
 * the unit does not. UType merges several of these classifiers into a single UnitTypes value, and
 * the first test that matches decides it.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace LORDETRA
{
    /// <summary>
    /// Marked as a Visual Basic standard module, so Visual Basic callers can use its constants and
    /// nested types without qualifying them by modUnit.
    /// </summary>
    [OptionText]
    [StandardModule]
    internal sealed class modUnit
    {
        /// <summary>
        /// Heights that ApertureHeight returns for particular Face1 names; a face name not in its
        /// lists gives 0 instead.
        /// </summary>
        public const float SOH = 600f;
        public const float DOH = 900f;
        public const float OMH = 1050f;
        public const float MWH = 450f;
        public const float DRH = 720f;
        public const float LDH = 1245f;
        /// <summary>
        /// Bit flags combined in TUnit.Flags and tested as (Flags &amp; bit) &gt; 0. The highest
        /// bit used is 0x20000000, so no flag touches the sign bit and the &gt; 0 tests behave like
        /// != 0.
        /// </summary>
        public const int ufBASEU = 1;
        public const int ufWALLU = 2;
        public const int ufHOBSINK = 4;
        public const int ufAPPLIANCE = 8;
        public const int ufDRESSER = 0x10;
        public const int ufMIDWAY = 0x20;
        public const int ufMISC = 0x40;
        public const int ufCANOPY = 0x80;
        public const int ufWORKTOP_LEVEL = 0x100;
        public const int ufCHEST = 0x200;
        public const int ufROBE = 0x400;
        public const int ufMIRROR = 0x800;
        public const int ufGLASS = 0x1000;
        public const int ufGLASS8 = 0x2000;
        public const int ufMIRRORF = 0x4000;
        /// <summary>
        /// These four share bit values with ufMIRROR, ufGLASS, ufGLASS8 and ufMIRRORF, so a Flags
        /// value with such a bit set satisfies both names at once; which name applies depends on
        /// the item carrying it.
        /// </summary>
        public const int ufSHOWER_NONE = 0x800;
        public const int ufSHOWER_EXPOSED = 0x1000;
        public const int ufSHOWER_ELECTRIC = 0x2000;
        public const int ufSCREEN_NONE = 0x4000;
        public const int ufMODEL = 0x8000;
        public const int ufFIXEDSIZE = 0x10000;
        public const int ufFILLER = 0x20000;
        public const int ufSPLASHBACK = 0x40000;
        public const int ufTAP_MM = 0x80000;
        public const int ufTAP_DM = 0x100000;
        public const int ufTAP_NONE = 0x200000;
        public const int ufPIVOT = 0x400000;
        public const int ufOVERRIDE_FINISH = 0x800000;
        public const int ufOVERRIDE_FASCIA = 0x1000000;
        public const int ufOVERRIDE_PLINTH = 0x2000000;
        public const int ufLEGS = 0x4000000;
        public const int ufPLINTH_NONE = 0x8000000;
        public const int ufLIGHT = 0x10000000;
        public const int ufINSET = 0x20000000;

        /// <summary>
        /// Holds one placed or catalogue item. Every classifier below reads only this item's
        /// fields, except ShowPlinth and ShowLegs, which also read modMain.Room.
        /// </summary>
        public struct TUnit
        {
            public string Code;

            public string UserCode;

            public string Description;

            public short Width;

            public short Depth;

            public short Height;

            /// <summary>
            /// OverallDepth reads this field. It is the result for most square-corner codes, and
            /// for DPCH it competes with Depth for the larger value.
            /// </summary>
            public short ExtraDim;

            public short ExtraDim2;

            public short ExtraDim3;

            public short TapOption;

            public short ShowerOption;

            /// <summary>
            /// An array is a reference type, so copying a TUnit copies only the reference, and both
            /// copies then share the same cost entries.
            /// </summary>
            public float[] Cost;

            public float Price;

            /// <summary>
            /// Holds a combination of the uf bit constants above. LegOption, PelmetOption,
            /// FasciaItem, CostedItem and TapOptions all branch on it.
            /// </summary>
            public int Flags;

            public string File1;

            public string Face1;

            public string Face2;

            public short DoorStyleIndex;

            /// <summary>
            /// TFinish is a struct, so it is embedded and copied by value along with the unit,
            /// unlike Cost.
            /// </summary>
            public TFinish Finish;

            public TFinish FinishF;

            /// <summary>
            /// Picks which stored dimension acts as depth; the order of the checks matters because
            /// several code lists overlap.
            /// </summary>
            public short OverallDepth()
            {
                unchecked
                {
                    // DPCH returns the larger of Depth and ExtraDim. Example: Depth 300 and
                    // ExtraDim 600 give 600. Both values are shorts, so casting the maximum back
                    // cannot overflow.
                    if (this.DepthChange())
                        return (short)Math.Max((int)this.Depth, (int)this.ExtraDim);
                    // Every code that is not a square corner simply uses Depth.
                    if (!this.SquareCorner())
                        return this.Depth;
                    if ((this.Flags & ufMODEL) > 0)
                        return this.Depth;
                    // CP is also in the SquareCorner list, so it must be caught here to return
                    // Depth before the ExtraDim fallback.
                    if (this.CornerPost())
                        return this.Depth;
                    // These three square-corner codes return Width. Example: CSHELF with Width 600
                    // and Depth 300 returns 600.
                    if (Operators.CompareString(this.Code, "CSHELF", true) == 0)
                        return this.Width;
                    if (Operators.CompareString(this.Code, "900 MC", true) == 0)
                        return this.Width;
                    if (Operators.CompareString(this.Code, "900 LCS", true) == 0)
                        return this.Width;
                    // Any remaining square-corner code, such as 925 DC, returns ExtraDim whatever
                    // Depth holds.
                    return this.ExtraDim;
                }
            }

            /// <summary>
            /// Wall units and base units follow separate paths, and any item with neither bit set
            /// returns false.
            /// </summary>
            public bool ShowPlinth()
            {
                if ((this.Flags & ufWALLU) > 0)
                {
                    // A room lRailHeight of 0 hides the plinth on every wall unit, whatever that
                    // unit's own flags say.
                    if (modMain.Room.lRailHeight == 0)
                        return false;
                    if ((this.Flags & ufDRESSER) > 0)
                        return false;
                    if ((this.Flags & ufMIDWAY) > 0)
                        return false;
                    // PelmetOption must hold. After that, ufOVERRIDE_PLINTH makes the unit's own
                    // ufPLINTH_NONE decide; without the override, the room's rfLRAIL bit decides.
                    return this.PelmetOption() && ((this.Flags & ufOVERRIDE_PLINTH) > 0 ? (this.Flags & ufPLINTH_NONE) <= 0 : (modMain.Room.Flags & modMain.rfLRAIL) != 0);
                }
                if ((this.Flags & ufBASEU) <= 0)
                    return false;
                // A room PLHeight of 0 hides the plinth on every base unit. ShowLegs uses the same
                // test, so in that case neither plinth nor legs show.
                if (modMain.Room.PLHeight == 0)
                    return false;
                if (!this.LegOption())
                    return false;
                // Legs and plinth are exclusive: whenever ShowLegs is true the plinth is hidden.
                if (this.ShowLegs())
                    return false;
                // A code ending " MH" hides the plinth when Height is no more than the face's
                // aperture height. Example: Height 600 with Face1 \SOvenM, whose aperture is 600,
                // returns false. An unlisted face gives aperture 0, so only a Height of 0 or less
                // is hidden.
                if (this.MidHeight() && this.Height <= (double)this.ApertureHeight())
                    return false;
                // This uses the same override pattern as the wall path. The unit's ufPLINTH_NONE
                // applies under ufOVERRIDE_PLINTH; otherwise the room's rfPLINTH_NONE applies.
                return (this.Flags & ufOVERRIDE_PLINTH) > 0 ? (this.Flags & ufPLINTH_NONE) <= 0 : (modMain.Room.Flags & modMain.rfPLINTH_NONE) <= 0;
            }

            /// <summary>
            /// Legs need LegOption and a nonzero room PLHeight. After that, ufOVERRIDE_PLINTH makes
            /// the unit's ufLEGS decide instead of the room's rfLEGS.
            /// </summary>
            public bool ShowLegs()
            {
                if (!this.LegOption())
                    return false;
                if (modMain.Room.PLHeight == 0)
                    return false;
                return (this.Flags & ufOVERRIDE_PLINTH) > 0 ? (this.Flags & ufLEGS) > 0 : (modMain.Room.Flags & modMain.rfLEGS) > 0;
            }

            /// <summary>
            /// Compares the last three characters of Code with " MH", including the leading space
            /// and ignoring case, so "600 mh" matches but "600MH" does not.
            /// </summary>
            private bool MidHeight()
            {
                return Operators.CompareString(Microsoft.VisualBasic.Strings.Right(this.Code, 3), " MH", true) == 0;
            }

            /// <summary>
            /// Maps Face1 names, ignoring case, to one of four fixed heights. Faces within the same
            /// group share a height, and any other face returns 0.
            /// </summary>
            private float ApertureHeight()
            {
                if (Operators.CompareString(this.Face1, "\\SOvenM", true) == 0 || Operators.CompareString(this.Face1, "\\SOven2DM", true) == 0)
                    return SOH;
                if (Operators.CompareString(this.Face1, "\\DOvenM", true) == 0 || Operators.CompareString(this.Face1, "\\DOven1DM", true) == 0)
                    return DOH;
                if (Operators.CompareString(this.Face1, "\\MWaveM", true) == 0 || Operators.CompareString(this.Face1, "\\MWave2DM", true) == 0 || Operators.CompareString(this.Face1, "\\MWave3DM", true) == 0 || Operators.CompareString(this.Face1, "\\CMakerM", true) == 0 || Operators.CompareString(this.Face1, "\\CMaker2DM", true) == 0 || Operators.CompareString(this.Face1, "\\CMaker3DM", true) == 0)
                    return MWH;
                if (Operators.CompareString(this.Face1, "\\OvenMWM", true) == 0 || Operators.CompareString(this.Face1, "\\OvenCMM", true) == 0)
                    return OMH;
                return 0.0f;
            }

            /// <summary>
            /// True only when none of the wall, appliance, hob/sink, misc, model, light or canopy
            /// bits is set. An item with Flags 0 therefore qualifies.
            /// </summary>
            public bool LegOption()
            {
                return (this.Flags & ufWALLU) <= 0 && (this.Flags & ufAPPLIANCE) <= 0 && ((this.Flags & ufHOBSINK) <= 0 && (this.Flags & ufMISC) <= 0) && ((this.Flags & ufMODEL) <= 0 && (this.Flags & ufLIGHT) <= 0 && (this.Flags & ufCANOPY) <= 0);
            }

            /// <summary>
            /// Needs the wall bit set, with neither the misc nor the canopy bit. The BATHDR prefix
            /// test is case-sensitive and needs a non-null Code, unlike the CompareString tests
            /// elsewhere.
            /// </summary>
            public bool PelmetOption()
            {
                return (this.Flags & ufWALLU) != 0 && (this.Flags & ufMISC) <= 0 && ((this.Flags & ufCANOPY) <= 0 && !this.Code.StartsWith("BATHDR"));
            }

            /// <summary>
            /// True when Code contains "CN" anywhere, ignoring case, unless Code starts with "WC
            /// CN", which is a case-sensitive test. Example: "1000 CN" is true, while "WC CN D" is
            /// false.
            /// </summary>
            public bool BlindCorner()
            {
                return !this.Code.StartsWith("WC CN") && Microsoft.VisualBasic.Strings.InStr(this.Code, "CN", CompareMethod.Text) > 0;
            }

            public bool DepthChange()
            {
                return Operators.CompareString(this.Code, "DPCH", true) == 0;
            }

            /// <summary>
            /// An exact list of codes, matched ignoring case. UType reports every match as
            /// utSplashback.
            /// </summary>
            public bool Hob()
            {
                return Operators.CompareString(this.Code, "C4P", true) == 0 || Operators.CompareString(this.Code, "C5P", true) == 0 || (Operators.CompareString(this.Code, "C6P", true) == 0 || Operators.CompareString(this.Code, "C4B", true) == 0) || (Operators.CompareString(this.Code, "C5B", true) == 0 || Operators.CompareString(this.Code, "C6B", true) == 0 || (Operators.CompareString(this.Code, "1000 A", true) == 0 || Operators.CompareString(this.Code, "1100 RC", true) == 0)) || Operators.CompareString(this.Code, "H4P", true) == 0 || Operators.CompareString(this.Code, "H4B", true) == 0 || Operators.CompareString(this.Code, "H4C", true) == 0 || (Operators.CompareString(this.Code, "H5P", true) == 0 || Operators.CompareString(this.Code, "H5B", true) == 0) || Operators.CompareString(this.Code, "H6P", true) == 0 || Operators.CompareString(this.Code, "H6B", true) == 0;
            }

            public bool CornerPost()
            {
                return Operators.CompareString(this.Code, "CP", true) == 0;
            }

            /// <summary>
            /// A wider list than the utSquareCorner branch in UType. It also covers CP, CSHELF, 900
            /// MC, 900 LCS, shower, bath, basin and WC CN codes, so this method and UType can
            /// disagree.
            /// </summary>
            public bool SquareCorner()
            {
                return Operators.CompareString(this.Code, "925 C DDL", true) == 0 || Operators.CompareString(this.Code, "925 C DDL LH", true) == 0 || (Operators.CompareString(this.Code, "925 C DDL RH", true) == 0 || Operators.CompareString(this.Code, "925 C HL", true) == 0) || (Operators.CompareString(this.Code, "925 C HL LH", true) == 0 || Operators.CompareString(this.Code, "925 C HL RH", true) == 0 || (Operators.CompareString(this.Code, "900 LCS", true) == 0 || Operators.CompareString(this.Code, "925 DC", true) == 0)) || (Operators.CompareString(this.Code, "625 DC FH", true) == 0 || Operators.CompareString(this.Code, "625 C FH", true) == 0 || (Operators.CompareString(this.Code, "625 C FH LH", true) == 0 || Operators.CompareString(this.Code, "625 C FH RH", true) == 0)) || (Operators.CompareString(this.Code, "CP", true) == 0 || Operators.CompareString(this.Code, "CSHELF", true) == 0 || Operators.CompareString(this.Code, "900 MC", true) == 0) || (Operators.CompareString(this.Code, "SHOWER PT", true) == 0 || Operators.CompareString(this.Code, "SHOWER QU", true) == 0 || (Operators.CompareString(this.Code, "CABIN QU", true) == 0 || Operators.CompareString(this.Code, "SHOWER CQ", true) == 0) || (Operators.CompareString(this.Code, "SHOWER SQ", true) == 0 || Operators.CompareString(this.Code, "BATH TC", true) == 0 || (Operators.CompareString(this.Code, "BASIN CP", true) == 0 || Operators.CompareString(this.Code, "BASIN CBT", true) == 0))) || Operators.CompareString(this.Code, "WC CN", true) == 0 || Operators.CompareString(this.Code, "WC CN D", true) == 0;
            }

            public bool ChimneyHood()
            {
                return Operators.CompareString(this.Code, "600 ICH", true) == 0 || Operators.CompareString(this.Code, "600 WCH", true) == 0 || (Operators.CompareString(this.Code, "900 CG WCH", true) == 0 || Operators.CompareString(this.Code, "900 CG ICH", true) == 0) || (Operators.CompareString(this.Code, "600 G WCH", true) == 0 || Operators.CompareString(this.Code, "900 G WCH", true) == 0 || (Operators.CompareString(this.Code, "1000 G ICH", true) == 0 || Operators.CompareString(this.Code, "600 HR CH", true) == 0)) || Operators.CompareString(this.Code, "900 HR CH", true) == 0;
            }

            /// <summary>
            /// Covers four fixed codes plus every code that ChimneyHood accepts.
            /// </summary>
            public bool SteelFinish()
            {
                return Operators.CompareString(this.Code, "BBLeg", true) == 0 || Operators.CompareString(this.Code, "900 DH", true) == 0 || (Operators.CompareString(this.Code, "Radiator", true) == 0 || Operators.CompareString(this.Code, "RadiatorS", true) == 0) || this.ChimneyHood();
            }

            /// <summary>
            /// The four prefix tests are case-sensitive and run first; an exact, case-insensitive
            /// list follows them.
            /// </summary>
            public bool FittingFinish()
            {
                if (this.Code.StartsWith("SCREEN"))
                    return true;
                if (this.Code.StartsWith("PANEL"))
                    return true;
                if (this.Code.StartsWith("SHead"))
                    return true;
                if (this.Code.StartsWith("TAP"))
                    return true;
                return Operators.CompareString(this.Code, "HTRT", true) == 0 || Operators.CompareString(this.Code, "HTRS", true) == 0 || (Operators.CompareString(this.Code, "TRS", true) == 0 || Operators.CompareString(this.Code, "TRING", true) == 0) || (Operators.CompareString(this.Code, "TROLL", true) == 0 || Operators.CompareString(this.Code, "SHOWER", true) == 0 || (Operators.CompareString(this.Code, "SHOWER X", true) == 0 || Operators.CompareString(this.Code, "GRID WR", true) == 0));
            }

            /// <summary>
            /// Returns the first rule that matches, in order: excluded flag bits, then the
            /// \baseNoFront file, then corner posts, then the face-name tests.
            /// </summary>
            public bool FasciaItem()
            {
                if ((this.Flags & ufMODEL) > 0)
                    return false;
                if ((this.Flags & ufHOBSINK) > 0)
                    return false;
                if ((this.Flags & ufAPPLIANCE) > 0)
                    return false;
                if ((this.Flags & ufLIGHT) > 0)
                    return false;
                if (Operators.CompareString(this.File1, "\\baseNoFront", true) == 0)
                    return false;
                // Corner posts return true here before the Face1 checks, so they count even when
                // they have no face name.
                if (this.CornerPost())
                    return true;
                // An empty Face1 means there is no fascia.
                if (Operators.CompareString(this.Face1, "", true) == 0)
                    return false;
                // Any face whose name contains "DoorAG", ignoring case, is excluded, on top of the
                // exact names listed below.
                if (Microsoft.VisualBasic.Strings.InStr(this.Face1, "DoorAG", CompareMethod.Text) > 0)
                    return false;
                return Operators.CompareString(this.Face1, "\\DOvenB", true) != 0 && Operators.CompareString(this.Face1, "\\gDoorU", true) != 0 && (Operators.CompareString(this.Face1, "\\BedSide", true) != 0 && Operators.CompareString(this.Face1, "\\Divan", true) != 0) && (Operators.CompareString(this.Face1, "\\Mirror", true) != 0 && Operators.CompareString(this.Face1, "\\MirrorFL", true) != 0 && (Operators.CompareString(this.Face1, "\\TopBoxAG", true) != 0 && Operators.CompareString(this.Face1, "\\TopBoxBAG", true) != 0)) && (Operators.CompareString(this.Face1, "\\RadiatorF", true) != 0 && Operators.CompareString(this.Face1, "\\BathMat", true) != 0);
            }

            public bool RoomItem()
            {
                return Operators.CompareString(this.Code, "WALLP", true) == 0 || Operators.CompareString(this.Code, "ARCHW", true) == 0 || (Operators.CompareString(this.Code, "SLOPEC", true) == 0 || Operators.CompareString(this.Code, "TILEP", true) == 0 || Operators.CompareString(this.Code, "BRICKP", true) == 0);
            }

            /// <summary>
            /// False for the appliance bit, for room items, and for a fixed list of accessory and
            /// furniture codes matched ignoring case; every other item counts as costed.
            /// </summary>
            public bool CostedItem()
            {
                if ((this.Flags & ufAPPLIANCE) > 0)
                    return false;
                if (this.RoomItem())
                    return false;
                return Operators.CompareString(this.Code, "BED", true) != 0 && Operators.CompareString(this.Code, "DIVAN", true) != 0 && (Operators.CompareString(this.Code, "Table", true) != 0 && Operators.CompareString(this.Code, "TableR", true) != 0) && (Operators.CompareString(this.Code, "Chair", true) != 0 && Operators.CompareString(this.Code, "StoolB", true) != 0 && (Operators.CompareString(this.Code, "Bowl", true) != 0 && Operators.CompareString(this.Code, "ChoppingB", true) != 0) && (Operators.CompareString(this.Code, "Bottle", true) != 0 && Operators.CompareString(this.Code, "WineGlass", true) != 0 && (Operators.CompareString(this.Code, "Bread", true) != 0 && Operators.CompareString(this.Code, "Kettle", true) != 0)) && (Operators.CompareString(this.Code, "Toaster", true) != 0 && Operators.CompareString(this.Code, "TV", true) != 0 && (Operators.CompareString(this.Code, "Radio", true) != 0 && Operators.CompareString(this.Code, "Vase", true) != 0) && (Operators.CompareString(this.Code, "Boiler", true) != 0 && Operators.CompareString(this.Code, "CutleryRack", true) != 0 && (Operators.CompareString(this.Code, "Radiator", true) != 0 && Operators.CompareString(this.Code, "RadiatorS", true) != 0)) && ((Operators.CompareString(this.Code, "DentistC", true) != 0 && Operators.CompareString(this.Code, "Towel", true) != 0 && (Operators.CompareString(this.Code, "RubberD", true) != 0 && Operators.CompareString(this.Code, "BathMat", true) != 0) && (Operators.CompareString(this.Code, "ShampooB", true) != 0 && Operators.CompareString(this.Code, "SoapDish", true) != 0) && ((Operators.CompareString(this.Code, "ShowerBoard", true) != 0 && Operators.CompareString(this.Code, "BathMat", true) != 0 && (Operators.CompareString(this.Code, "TowelR", true) != 0 && Operators.CompareString(this.Code, "Plant", true) != 0)) && Operators.CompareString(this.Code, "SCurtain", true) != 0)))));
            }

            /// <summary>
            /// Returns 0 unless the ufMODEL bit is set. The checks run from most specific to least,
            /// so the first match decides.
            /// </summary>
            public int TapOptions()
            {
                if ((this.Flags & ufMODEL) <= 0)
                    return 0;
                // The single | evaluates both comparisons before combining them. These two bath
                // codes return 0 before the general BATH prefix can give them 3.
                if (Operators.CompareString(this.Code, "BATH SL", true) == 0 | Operators.CompareString(this.Code, "BATH SLFS", true) == 0)
                    return 0;
                // BASIN CTKH must come before the BASIN CT prefix. Example: "BASIN CTKH" returns
                // 2, while "BASIN CT60" returns 1.
                if (Operators.CompareString(this.Code, "BASIN CTKH", true) == 0)
                    return 2;
                if (this.Code.StartsWith("BASIN CT"))
                    return 1;
                if (this.Code.StartsWith("BIDET"))
                    return 2;
                // Any other code starting with BASIN returns 2, and one starting with BATH returns
                // 3. These prefix tests are case-sensitive.
                if (this.Code.StartsWith("BASIN"))
                    return 2;
                return this.Code.StartsWith("BATH") ? 3 : 0;
            }

            /// <summary>
            /// Gives 2 for one set of shower codes, 1 for a set of bath and shower codes, and 0 for
            /// everything else, all matched ignoring case.
            /// </summary>
            public int ShowerOptions()
            {
                if (Operators.CompareString(this.Code, "SHOWER PT", true) == 0 || Operators.CompareString(this.Code, "SHOWER QU", true) == 0 || (Operators.CompareString(this.Code, "SHOWER CQ", true) == 0 || Operators.CompareString(this.Code, "SHOWER SQ", true) == 0) || (Operators.CompareString(this.Code, "SHOWER WL", true) == 0 || Operators.CompareString(this.Code, "SHOWER WR", true) == 0))
                    return 2;
                if (Operators.CompareString(this.Code, "BATH SHL", true) == 0 || Operators.CompareString(this.Code, "BATH SHR", true) == 0 || (Operators.CompareString(this.Code, "BATH CSL", true) == 0 || Operators.CompareString(this.Code, "BATH CSR", true) == 0) || (Operators.CompareString(this.Code, "BATH LSL", true) == 0 || Operators.CompareString(this.Code, "BATH LSR", true) == 0 || (Operators.CompareString(this.Code, "BATH SYL", true) == 0 || Operators.CompareString(this.Code, "BATH SYR", true) == 0)) || (Operators.CompareString(this.Code, "SHOWER RC", true) == 0 || Operators.CompareString(this.Code, "SHOWER SQ3", true) == 0 || Operators.CompareString(this.Code, "SHOWER DS", true) == 0))
                    return 1;
                return 0;
            }

            /// <summary>
            /// True only for the four bath codes ending in R. Each of them also makes ShowerOptions
            /// return 1.
            /// </summary>
            public bool HandShower()
            {
                return Operators.CompareString(this.Code, "BATH SHR", true) == 0 || Operators.CompareString(this.Code, "BATH CSR", true) == 0 || Operators.CompareString(this.Code, "BATH LSR", true) == 0 || Operators.CompareString(this.Code, "BATH SYR", true) == 0;
            }

            /// <summary>
            /// The order sets precedence. For example, 900 LCS reaches utFixedSink, CP reaches
            /// utCornerPost before the BlindCorner test could take it, and a code that matches
            /// several later tests takes the first one.
            /// </summary>
            public modUnit.UnitTypes UType()
            {
                // Only the 925 and 625 corner codes appear here. Other codes that SquareCorner
                // accepts fall through to later tests or to utNormal.
                if (Operators.CompareString(this.Code, "925 C DDL", true) == 0 || Operators.CompareString(this.Code, "925 C DDL LH", true) == 0 || (Operators.CompareString(this.Code, "925 C DDL RH", true) == 0 || Operators.CompareString(this.Code, "925 C HL", true) == 0) || (Operators.CompareString(this.Code, "925 C HL LH", true) == 0 || Operators.CompareString(this.Code, "925 C HL RH", true) == 0 || (Operators.CompareString(this.Code, "925 DC", true) == 0 || Operators.CompareString(this.Code, "625 DC FH", true) == 0)) || (Operators.CompareString(this.Code, "625 C FH", true) == 0 || Operators.CompareString(this.Code, "625 C FH LH", true) == 0 || Operators.CompareString(this.Code, "625 C FH RH", true) == 0))
                    return modUnit.UnitTypes.utSquareCorner;
                if (Operators.CompareString(this.Code, "1000 DCS", true) == 0)
                    return modUnit.UnitTypes.utDiagCornerSink;
                if (Operators.CompareString(this.Code, "900 LCS", true) == 0 || Operators.CompareString(this.Code, "SRB", true) == 0 || (Operators.CompareString(this.Code, "SRBDL", true) == 0 || Operators.CompareString(this.Code, "SRBDR", true) == 0))
                    return modUnit.UnitTypes.utFixedSink;
                if (Operators.CompareString(this.Code, "SLOPEC", true) == 0)
                    return modUnit.UnitTypes.utSlope;
                if (Operators.CompareString(this.Code, "CP", true) == 0)
                    return modUnit.UnitTypes.utCornerPost;
                if (this.DepthChange())
                    return modUnit.UnitTypes.utDepthChange;
                // Because this test comes after the CP branch, corner posts are never reported as
                // blind corners.
                if (this.BlindCorner())
                    return modUnit.UnitTypes.utBlindCorner;
                if (this.Hob())
                    return modUnit.UnitTypes.utSplashback;
                if (this.ChimneyHood())
                    return modUnit.UnitTypes.utChimneyHood;
                // Here the decision is made on File1 rather than Code.
                if (Operators.CompareString(this.File1, "\\Quadrant", true) == 0)
                    return modUnit.UnitTypes.utQuadrant;
                // Codes containing "Mantle", ignoring case, give utMantle; anything not matched
                // earlier is utNormal.
                return Microsoft.VisualBasic.Strings.InStr(this.Code, "Mantle", CompareMethod.Text) <= 0 ? modUnit.UnitTypes.utNormal : modUnit.UnitTypes.utMantle;
            }
        }

        /// <summary>
        /// Members take the values 0 to 5 in declaration order, so stNone is the default value.
        /// </summary>
        public enum ShowerTypes
        {
            stNone,
            stConcealed,
            stExposed,
            stElectric,
            stPanel1,
            stPanel2,
        }
        /// <summary>
        /// Describes a surface finish and is embedded by value in TUnit as Finish and FinishF.
        /// </summary>
        public struct TFinish
        {
            public int Colour;

            public string Texture;

            public short SpacingX;

            public short SpacingY;

            public short Reflects;

            public short Rotated;

            public short BrickTile;
        }

        /// <summary>
        /// Members take the values 0 to 7 in declaration order, so ttNone is the default value.
        /// </summary>
        public enum TapTypes
        {
            ttNone,
            ttMonoMixer,
            ttTwinTaps,
            ttDeckMixer,
            ttSquareTap,
            ttSquareLoop,
            ttSquareMixer,
            ttRoundLoop,
        }
        /// <summary>
        /// UType returns this type. Members take the values 0 to 11 in declaration order, so
        /// utNormal is also the default value.
        /// </summary>
        public enum UnitTypes
        {
            utNormal,
            utBlindCorner,
            utSquareCorner,
            utDepthChange,
            utDiagCornerSink,
            utFixedSink,
            utSlope,
            utCornerPost,
            utSplashback,
            utChimneyHood,
            utQuadrant,
            utMantle,
        }
    }
}
