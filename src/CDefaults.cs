/*
 * Holds the application's preferences and the style lists read from its data resources. The
 * constructor fills each field with a built-in default and then calls Init. After that, most
 * settable properties write a new value to the per-user VB settings store, under the application
 * title and the "Settings" section, but only when the value changes. Door styles, handle styles,
 * views and door types are read one line per entry into string arrays, which are exposed by index
 * and copied into combo boxes. Branding text and the logo come from a resource manager that is
 * looked up once, and handing errors are queued and later shown as message boxes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using LORDETRA.My;
using LORDETRA.My.Resources;

namespace LORDETRA
{
    
    internal partial class CDefaults
    {
        
        /// <summary>
        /// Size3D saves this enum as its integer value (wsSmall 0, wsMedium 1, wsFullScreen 2), so
        /// reordering or inserting members changes what the stored numbers mean.
        /// </summary>
        public enum winsize
        {
            
            wsSmall,
            
            wsMedium,
            
            wsFullScreen,
        }
        
        /// <summary>
        /// InitialView saves this enum as its integer value (EyeLevel 0, BirdsEye 1, Stored 2), so
        /// keep the member order stable for the same reason as winsize.
        /// </summary>
        public enum InitialViewType
        {
            
            EyeLevel,
            
            BirdsEye,
            
            Stored,
        }
        
        private int mCornWidth;
        
        private int mCornHeight;
        
        private int mWUnitDFL;
        
        private int mLRailHeight;
        
        private int mSurfHeight;
        
        private int mWorktopOverhang;
        
        private int mSDFL;
        
        private int mPLHeight;
        
        /// <summary>
        /// Persisted under the key RoomFlags rather than Flags.
        /// </summary>
        private short mFlags;
        
        private string mFileDirectory;
        
        private string mStorePath;
        
        private bool mShowDims;
        
        private short mGridX;
        
        private short mGridY;
        
        /// <summary>
        /// Persisted under the key Inches rather than DisplayInches.
        /// </summary>
        private bool mDisplayInches;
        
        private int mDetail3D;
        
        private int mAmbient;
        
        private int mDiffuse;
        
        private bool mAutoWorktop;
        
        private bool mUseHW;
        
        private bool mShow3DMsg;
        
        private bool mShow16BitMsg;
        
        private winsize mSize3D;
        
        private InitialViewType mInitialView;
        
        private bool mReflections;
        
        private bool mPrintUnitCodes;
        
        private bool mHighResPrinting;
        
        private bool mAlignCarcass;
        
        private bool mExportExtras;
        
        private bool mExportPrices;
        
        private bool mAddVAT;
        
        private float mVATRate;
        
        private string mCurrency;
        
        /// <summary>
        /// One entry per line of Styles.dat, filled by ReadDoorStyles; null until that runs.
        /// </summary>
        private string[] mDoorStyles;
        
        /// <summary>
        /// One entry per line of Handles.dat; MaxDoorHandleIndex and BuildHandleList treat the last
        /// entry as available to drawers only.
        /// </summary>
        private string[] mHandleStyles;
        
        /// <summary>
        /// One entry per line of Doors.dat, filled by ReadDoorTypes.
        /// </summary>
        private string[] mDoorTypes;
        
        /// <summary>
        /// One entry per line of Views.dat, filled by ReadViews.
        /// </summary>
        private string[] mViews;
        
        /// <summary>
        /// Plain flag behind Dirty; unlike the settings fields, it is never written to the settings
        /// store.
        /// </summary>
        private bool mfDirty;
        
        /// <summary>
        /// Codes queued by AddHandError; it stays null until the first error and is reset to null
        /// by ShowHandErrors.
        /// </summary>
        private Collection mColHandErrors;
        
        /// <summary>
        /// Cached result of ClientBranding; it stays null when no branding resource could be found.
        /// </summary>
        private ResourceManager brandingResources;
        
        /// <summary>
        /// Set after the first ClientBranding lookup whether or not that lookup succeeded, so the
        /// lookup runs at most once per instance.
        /// </summary>
        private bool brandingLoaded;
        
        /// <summary>
        /// Fields are assigned directly rather than through the properties, so these defaults are
        /// not written to the settings store. Init runs last, so any value it assigns replaces the
        /// default set here.
        /// </summary>
        public CDefaults()
        {
            mCornWidth = 40;
            mCornHeight = 40;
            mWUnitDFL = 2115;
            mLRailHeight = 75;
            mSurfHeight = 30;
            mWorktopOverhang = 40;
            mSDFL = 870;
            mPLHeight = 150;
            mFlags = 0;
            mShowDims = true;
            mGridX = 100;
            mGridY = 100;
            mDisplayInches = false;
            mDetail3D = 5;
            mAmbient = 6;
            mDiffuse = 8;
            mAutoWorktop = false;
            mUseHW = false;
            mShow3DMsg = true;
            mShow16BitMsg = true;
            mSize3D = winsize.wsMedium;
            mInitialView = InitialViewType.EyeLevel;
            mReflections = false;
            mPrintUnitCodes = true;
            mHighResPrinting = false;
            mAlignCarcass = true;
            mExportExtras = true;
            mExportPrices = false;
            mAddVAT = true;
            mVATRate = 20;
            mCurrency = "£";
            Init();
        }
        
        /// <summary>
        /// Getting or setting this has no other effect, unlike the persisted settings around it.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return mfDirty;
            }
            set
            {
                mfDirty = value;
            }
        }
        
        public int CornWidth
        {
            get
            {
                return mCornWidth;
            }
            set
            {
                // The equality check stops the settings store from being rewritten when a caller
                // sets the same value; every persisted setter in this class follows the same
                // pattern.
                if ((mCornWidth != value))
                {
                    mCornWidth = value;
                    // The value is stored as the int's decimal text, for example 40 becomes "40".
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "CornWidth", mCornWidth.ToString());
                }
            }
        }
        
        public int CornHeight
        {
            get
            {
                return mCornHeight;
            }
            set
            {
                if ((mCornHeight != value))
                {
                    mCornHeight = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Cornheight", mCornHeight.ToString());
                }
            }
        }
        
        public int PLHeight
        {
            get
            {
                return mPLHeight;
            }
            set
            {
                if ((mPLHeight != value))
                {
                    mPLHeight = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "PLHeight", mPLHeight.ToString());
                }
            }
        }
        
        public int sDFL
        {
            get
            {
                return mSDFL;
            }
            set
            {
                if ((mSDFL != value))
                {
                    mSDFL = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "sDFL", mSDFL.ToString());
                }
            }
        }
        
        public int wUnitDFL
        {
            get
            {
                return mWUnitDFL;
            }
            set
            {
                if ((mWUnitDFL != value))
                {
                    mWUnitDFL = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "wunitDFL", mWUnitDFL.ToString());
                }
            }
        }
        
        public int lRailHeight
        {
            get
            {
                return mLRailHeight;
            }
            set
            {
                if ((mLRailHeight != value))
                {
                    mLRailHeight = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "lRailHeight", mLRailHeight.ToString());
                }
            }
        }
        
        public int surfHeight
        {
            get
            {
                return mSurfHeight;
            }
            set
            {
                if ((mSurfHeight != value))
                {
                    mSurfHeight = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "surfHeight", mSurfHeight.ToString());
                }
            }
        }
        
        public int Detail3D
        {
            get
            {
                return mDetail3D;
            }
            set
            {
                if ((value != mDetail3D))
                {
                    mDetail3D = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Detail3D", mDetail3D.ToString());
                }
            }
        }
        
        public short GridX
        {
            get
            {
                return mGridX;
            }
            set
            {
                if ((value != mGridX))
                {
                    mGridX = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "GridX", mGridX.ToString());
                }
            }
        }
        
        public short GridY
        {
            get
            {
                return mGridY;
            }
            set
            {
                if ((value != mGridY))
                {
                    mGridY = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "GridY", mGridY.ToString());
                }
            }
        }
        
        public short Flags
        {
            get
            {
                return mFlags;
            }
            set
            {
                if ((mFlags != value))
                {
                    mFlags = value;
                    // The key RoomFlags differs from the property name, so search for that key
                    // when tracing where the setting is read back.
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "RoomFlags", mFlags.ToString());
                }
            }
        }
        
        public bool ShowDims
        {
            get
            {
                return mShowDims;
            }
            set
            {
                if ((mShowDims != value))
                {
                    mShowDims = value;
                    // bool.ToString writes "True" or "False", which is the text a later read of
                    // this key will get.
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "ShowDims", mShowDims.ToString());
                }
            }
        }
        
        public bool DisplayInches
        {
            get
            {
                return mDisplayInches;
            }
            set
            {
                if ((mDisplayInches != value))
                {
                    mDisplayInches = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Inches", mDisplayInches.ToString());
                }
            }
        }
        
        public int Ambient
        {
            get
            {
                return mAmbient;
            }
            set
            {
                if ((value != mAmbient))
                {
                    mAmbient = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Ambient", mAmbient.ToString());
                }
            }
        }
        
        public int Diffuse
        {
            get
            {
                return mDiffuse;
            }
            set
            {
                if ((value != mDiffuse))
                {
                    mDiffuse = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Diffuse", mDiffuse.ToString());
                }
            }
        }
        
        public bool AutoWorktop
        {
            get
            {
                return mAutoWorktop;
            }
            set
            {
                if ((mAutoWorktop != value))
                {
                    mAutoWorktop = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "AutoWorktop", mAutoWorktop.ToString());
                }
            }
        }
        
        public bool UseHW
        {
            get
            {
                return mUseHW;
            }
            set
            {
                if ((mUseHW != value))
                {
                    mUseHW = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "UseHW", mUseHW.ToString());
                }
            }
        }
        
        public winsize Size3D
        {
            get
            {
                return mSize3D;
            }
            set
            {
                if ((value != mSize3D))
                {
                    mSize3D = value;
                    // The enum is stored as its number, for example wsFullScreen is saved as "2".
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Size3D", ((int)mSize3D).ToString());
                }
            }
        }
        
        public InitialViewType InitialView
        {
            get
            {
                return mInitialView;
            }
            set
            {
                if ((mInitialView != value))
                {
                    mInitialView = value;
                    // The enum is stored as its number, for example BirdsEye is saved as "1".
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "InitialView", ((int)mInitialView).ToString());
                }
            }
        }
        
        public bool Reflections
        {
            get
            {
                return mReflections;
            }
            set
            {
                if ((mReflections != value))
                {
                    mReflections = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Reflections", mReflections.ToString());
                }
            }
        }
        
        /// <summary>
        /// Exposed under the name DoorStyle to callers in other .NET languages. The index is a
        /// zero-based position in mDoorStyles, and an index above MaxDoorStyleIndex throws
        /// IndexOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DoorStyle")]
        public string this[short index]
        {
            get
            {
                string retval = mDoorStyles[index];
                // The non-short-circuit & means PlainDrawer is read even when InsetFrame is false.
                // When InsetFrame(index) is true and PlainDrawer is false, a stored name gains the
                // suffix " Profiled Drawer". Only the returned string changes; the array entry
                // stays the same.
                if (modMain.cMan.InsetFrame(index) & !modMain.cMan.PlainDrawer)
                {
                    retval = (retval + " Profiled Drawer");
                }
                return retval;
            }
        }
        
        /// <summary>
        /// Returns the raw line with no suffix. Valid indexes run from 0 to MaxDrawerHandleIndex.
        /// </summary>
        public string HandleStyle(short index)
        {
            return mHandleStyles[index];
        }
        
        public string View(short index)
        {
            return mViews[index];
        }
        
        public string DoorType(short index)
        {
            return mDoorTypes[index];
        }
        
        /// <summary>
        /// This is the highest valid index, not a count: a five-line Styles.dat gives 4.
        /// </summary>
        public int MaxDoorStyleIndex
        {
            get
            {
                return Information.UBound(mDoorStyles, 1);
            }
        }
        
        /// <summary>
        /// One less than the last handle index, because the final Handles.dat entry is left out for
        /// doors. With five handle lines, doors may use 0–3 and drawers 0–4.
        /// </summary>
        public int MaxDoorHandleIndex
        {
            get
            {
                return (Information.UBound(mHandleStyles, 1) - 1);
            }
        }
        
        public int MaxDrawerHandleIndex
        {
            get
            {
                return Information.UBound(mHandleStyles, 1);
            }
        }
        
        /// <summary>
        /// Highest index, not a count, as with MaxDoorStyleIndex.
        /// </summary>
        public int MaxViews
        {
            get
            {
                return Information.UBound(mViews, 1);
            }
        }
        
        /// <summary>
        /// Highest index, not a count, as with MaxDoorStyleIndex.
        /// </summary>
        public int MaxDoorTypes
        {
            get
            {
                return Information.UBound(mDoorTypes, 1);
            }
        }
        
        public bool AddVAT
        {
            get
            {
                return mAddVAT;
            }
            set
            {
                if ((mAddVAT != value))
                {
                    mAddVAT = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "AddVAT", mAddVAT.ToString());
                }
            }
        }
        
        public float VATRate
        {
            get
            {
                return mVATRate;
            }
            set
            {
                if ((mVATRate != value))
                {
                    mVATRate = value;
                    // float.ToString uses the current culture, so a rate such as 17.5 is written
                    // as "17,5" on a machine whose decimal separator is a comma.
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "VATRate", mVATRate.ToString());
                }
            }
        }
        
        public string Currency
        {
            get
            {
                return mCurrency;
            }
            set
            {
                if ((mCurrency != value))
                {
                    mCurrency = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Currency", mCurrency);
                }
            }
        }
        
        private int readCount;
        
        /// <summary>
        /// The setter only saves the flag; it does not reset readCount, so turning the message back
        /// on does not make it show again during the same run.
        /// </summary>
        public bool Show3DMsg
        {
            get
            {
                // The getter counts its own calls in readCount, so it can return true only on the
                // second read after construction, and then only while mShow3DMsg is set; readCount
                // stops at 2, so every later read returns false.
                bool retval = (mShow3DMsg & readCount == 1);
                if ((readCount < 2))
                {
                    readCount = (readCount + 1);
                }
                return retval;
            }
            set
            {
                if ((mShow3DMsg != value))
                {
                    mShow3DMsg = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Show3DMsg", mShow3DMsg.ToString());
                }
            }
        }
        
        public int WorktopOverhang
        {
            get
            {
                return mWorktopOverhang;
            }
            set
            {
                if ((mWorktopOverhang != value))
                {
                    mWorktopOverhang = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "WorktopOverhang", mWorktopOverhang.ToString());
                }
            }
        }
        
        public bool PrintUnitCodes
        {
            get
            {
                return mPrintUnitCodes;
            }
            set
            {
                if ((mPrintUnitCodes != value))
                {
                    mPrintUnitCodes = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "PrintUnitCodes", mPrintUnitCodes.ToString());
                }
            }
        }
        
        public bool HighResPrinting
        {
            get
            {
                return mHighResPrinting;
            }
            set
            {
                if ((mHighResPrinting != value))
                {
                    mHighResPrinting = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "HighResPrinting", mHighResPrinting.ToString());
                }
            }
        }
        
        public bool Show16BitMsg
        {
            get
            {
                return mShow16BitMsg;
            }
            set
            {
                if ((mShow16BitMsg != value))
                {
                    mShow16BitMsg = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "Show16BitMsg", mShow16BitMsg.ToString());
                }
            }
        }
        
        public bool AlignCarcass
        {
            get
            {
                return mAlignCarcass;
            }
            set
            {
                if ((mAlignCarcass != value))
                {
                    mAlignCarcass = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "AlignCarcass", mAlignCarcass.ToString());
                }
            }
        }
        
        public string StorePath
        {
            get
            {
                return mStorePath;
            }
        }
        
        public string FileDirectory
        {
            get
            {
                return mFileDirectory;
            }
            set
            {
            }
        }
        
        /// <summary>
        /// The filter strings use the description|pattern form that file dialogs expect. The
        /// matching Ext properties carry no leading dot.
        /// </summary>
        public string ExportFilter
        {
            get
            {
                return "VR Bathroom archive (*.dzs)|*.dzs";
            }
        }
        
        public string ExportExt
        {
            get
            {
                return "dzs";
            }
        }
        
        public string FileFilter
        {
            get
            {
                return "VR Bathroom file (*.vrs)|*.vrs";
            }
        }
        
        public string FileExt
        {
            get
            {
                return "vrs";
            }
        }
        
        /// <summary>
        /// Where designs are downloaded from by their code: App.config's DownloadURL, else the design store.
        /// </summary>
        public string DownloadURL
        {
            get
            {
                // AppSettings returns null only when the key is absent, and only then is the
                // built-in address used.
                return System.Configuration.ConfigurationManager.AppSettings["DownloadURL"] ?? "http://welsatec.s3.amazonaws.com/";
            }
        }
        
        public string HelpFile
        {
            get
            {
                return (modFunctions.AppPath() + "\\VRBathroom.chm");
            }
        }
        /// <summary>
        /// Predicate for Array.Exists. It matches the manifest name that new
        /// ResourceManager("Branding", dll) looks up, since that base name has no namespace prefix.
        /// </summary>
        private bool ClientBrandingExists(string s)
        {
            return (s == "Branding.resources");
        }
        public ResourceManager ClientBranding
        {
            get
            {
                // Only the first read does the lookup. Later reads return the cached manager,
                // including a cached null.
                if ((brandingLoaded == false))
                {
                    // First, try loading the DLL
                    System.Reflection.Assembly dll = null;
                    // A Branding.dll beside the executable takes precedence. If that file exists
                    // but fails to load, the exception is swallowed and dll stays null, so the
                    // executable's own resources are not tried either.
                    if (File.Exists((modFunctions.AppPath() + "\\Branding.dll")))
                    {
                        try
                        {
                            dll = System.Reflection.Assembly.LoadFrom((modFunctions.AppPath() + "\\Branding.dll"));
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else
                    {
                        // Otherwise, load it from my own assembly
                        dll = GetType().Assembly;
                    }

                    // create the resource manager
                    if (dll != null && 
                        Array.Exists(dll.GetManifestResourceNames(), ClientBrandingExists))
                    {
                        // The manager is built only when the assembly holds Branding.resources. A
                        // missing resource therefore gives a null manager, instead of a
                        // MissingManifestResourceException on every later lookup.
                        brandingResources = new ResourceManager("Branding", dll);
                    }

                    brandingLoaded = true;
                }
                return brandingResources;
            }
        }
        
        public Image ClientLogo
        {
            get
            {
                // ClientBranding is read twice in this getter, but its lookup runs only once.
                if ((ClientBranding == null))
                {
                    return null;
                }
                Image retval = null;
                try
                {
                    // Any failure is caught and gives null: a missing ClientLogo entry (null
                    // passed to MemoryStream), an entry that is not a byte array, or bytes that
                    // are not an image. Each read decodes a new Image.
                    using (MemoryStream logoStream = new MemoryStream((byte[])ClientBranding.GetObject("ClientLogo")))
                    {
                        retval = Image.FromStream(logoStream);
                    }
                }
                catch (Exception ex)
                {
                }
                return retval;
            }
        }
        
        public string ClientName
        {
            get
            {
                if ((ClientBranding == null))
                {
                    return null;
                }
                // If the manager exists but has no ClientName entry, GetString returns null here
                // as well.
                return ClientBranding.GetString("ClientName");
            }
        }
        
        public string ClientInfo
        {
            get
            {
                if ((ClientBranding == null))
                {
                    return null;
                }
                return ClientBranding.GetString("ClientInfo");
            }
        }
        
        public StringReader SrPlans
        {
            get
            {
                // Each call creates a new reader over the whole resource text, so each caller
                // starts at the beginning and should dispose its own reader.
                return new StringReader(LORDETRA.My.Resources.Resources.PlansS);
            }
        }
        
        public StringReader SrFaces(short DoorStyleIndex)
        {
            return new StringReader(LORDETRA.My.Resources.Resources.FacesS);
        }

        
        public bool ExportExtras
        {
            get
            {
                return mExportExtras;
            }
            set
            {
                if ((mExportExtras != value))
                {
                    mExportExtras = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "ExportExtras", mExportExtras.ToString());
                }
            }
        }
        
        public bool ExportPrices
        {
            get
            {
                return mExportPrices;
            }
            set
            {
                if ((mExportPrices != value))
                {
                    mExportPrices = value;
                    Interaction.SaveSetting(MyProject.Application.Info.Title, "Settings", "ExportPrices", mExportPrices.ToString());
                }
            }
        }
        
        /// <summary>
        /// Reads Styles.dat as one entry per line, growing the array by one element for each line.
        /// An empty resource leaves n at 0, reports the error and ends the application, so code
        /// running afterwards can rely on at least one door style.
        /// </summary>
        private void ReadDoorStyles()
        {
            string line;
            int n = 0;
            using (StreamReader tr = modMain.GetStyleResource("Styles.dat"))
            {
                // A final line break does not add an empty entry, because EndOfStream becomes true
                // once the last line has been read. Blank lines in the middle do become empty
                // entries.
                while ((!tr.EndOfStream))
                {
                    // The first Resize sets the length to 1, so a repeated read drops any older,
                    // longer contents. The array ends exactly n long; for example, three lines
                    // give indexes 0–2.
                    Array.Resize(ref mDoorStyles, (n + 1));
                    line = tr.ReadLine();
                    mDoorStyles[n] = line;
                    n = (n + 1);
                }
            }
            if ((n < 1))
            {
                modMain.ReportFileReadError("Styles.dat", "");
                global::Microsoft.VisualBasic.CompilerServices.ProjectData.EndApp();
            }
        }
        
        /// <summary>
        /// Copies every door style in index order, so the combo box's SelectedIndex equals the
        /// DoorStyle index.
        /// </summary>
        public void BuildDoorList(ComboBox ctl)
        {
            ctl.Items.Clear();
            int iEnd = Information.UBound(mDoorStyles, 1);
            for (int c = 0; (c <= iEnd); c++)
            {
                ctl.Items.Add(mDoorStyles[c]);
            }
        }
        
        /// <summary>
        /// Same one-line-per-entry read as ReadDoorStyles, for Handles.dat, and it ends the
        /// application when the resource is empty.
        /// </summary>
        private void ReadHandleStyles()
        {
            string line;
            int n = 0;
            using (StreamReader tr = modMain.GetStyleResource("Handles.dat"))
            {
                while ((tr.EndOfStream == false))
                {
                    Array.Resize(ref mHandleStyles, (n + 1));
                    line = tr.ReadLine();
                    mHandleStyles[n] = line;
                    n = (n + 1);
                }
                tr.Close();
            }
            if ((n < 1))
            {
                modMain.ReportFileReadError("Handles.dat", "");
                global::Microsoft.VisualBasic.CompilerServices.ProjectData.EndApp();
            }
        }
        
        /// <summary>
        /// With fIncludeCup false, the last Handles.dat entry is left out; for example, five lines
        /// give items 0–3. With fIncludeCup true, all five are listed, matching
        /// MaxDrawerHandleIndex.
        /// </summary>
        public void BuildHandleList(ComboBox ctl, bool fIncludeCup = true)
        {
            ctl.Items.Clear();
            int iMaxIndex = Information.UBound(mHandleStyles, 1);
            int iEnd = (iMaxIndex - 1);
            for (int c = 0; (c <= iEnd); c++)
            {
                ctl.Items.Add(mHandleStyles[c]);
            }
            if (fIncludeCup)
            {
                ctl.Items.Add(mHandleStyles[iMaxIndex]);
            }
        }
        
        /// <summary>
        /// Same one-line-per-entry read as ReadDoorStyles, for Views.dat, and it ends the
        /// application when the resource is empty.
        /// </summary>
        private void ReadViews()
        {
            string line;
            int n = 0;
            using (StreamReader tr = modMain.GetStyleResource("Views.dat"))
            {
                while ((tr.EndOfStream == false))
                {
                    Array.Resize(ref mViews, (n + 1));
                    line = tr.ReadLine();
                    mViews[n] = line;
                    n = (n + 1);
                }
            }
            if ((n < 1))
            {
                modMain.ReportFileReadError("Views.dat", "");
                global::Microsoft.VisualBasic.CompilerServices.ProjectData.EndApp();
            }
        }
        
        /// <summary>
        /// AddRange keeps array order, so list positions equal View indexes. mViews must be filled
        /// first, since AddRange throws on a null array.
        /// </summary>
        public void BuildViewList(ComboBox ctl)
        {
            ctl.Items.Clear();
            ctl.Items.AddRange(mViews);
        }
        
        /// <summary>
        /// Same one-line-per-entry read as ReadDoorStyles, for Doors.dat, and it ends the
        /// application when the resource is empty.
        /// </summary>
        private void ReadDoorTypes()
        {
            string line;
            int n = 0;
            using (StreamReader tr = modMain.GetStyleResource("Doors.dat"))
            {
                while ((tr.EndOfStream == false))
                {
                    Array.Resize(ref mDoorTypes, (n + 1));
                    line = tr.ReadLine();
                    mDoorTypes[n] = line;
                    n = (n + 1);
                }
            }
            if ((n < 1))
            {
                modMain.ReportFileReadError("Doors.dat", "");
                global::Microsoft.VisualBasic.CompilerServices.ProjectData.EndApp();
            }
        }
        
        /// <summary>
        /// List positions equal DoorType indexes. mDoorTypes must be filled first, since AddRange
        /// throws on a null array.
        /// </summary>
        public void BuildDoorTypeList(ComboBox ctl)
        {
            ctl.Items.Clear();
            ctl.Items.AddRange(mDoorTypes);
        }
        
        /// <summary>
        /// Duplicates are kept, so the same code added twice produces two messages.
        /// </summary>
        public void AddHandError(string sCode)
        {
            if ((mColHandErrors == null))
            {
                mColHandErrors = new Collection();
            }
            mColHandErrors.Add(sCode);
        }
        
        /// <summary>
        /// Shows one exclamation box per queued code, in the order they were added, then drops the
        /// list so the next batch starts empty. With nothing queued, it shows nothing.
        /// </summary>
        public void ShowHandErrors()
        {
            if ((mColHandErrors == null))
            {
                return;
            }
            foreach (object item in mColHandErrors)
            {
                string sCode = Convert.ToString(item);
                string sMsg = string.Format("A handed version of {0} could not be found in you unit list.", sCode);
                sMsg = (sMsg + "\r\nThis item was moved but not handed.");
                // MsgBox is modal, so each message must be dismissed before the next one appears.
                Interaction.MsgBox(sMsg, MsgBoxStyle.Exclamation, null);
            }
            mColHandErrors = null;
        }
    }
}
