/*
 * Loads the stored user settings into the CDefaults fields, then sets both document folders and
 * loads the style lists. Each read passes the field's current value as the default, so whatever a
 * field holds before Init runs is kept when its key is absent. Stored values come back as text and
 * are converted to the field's type.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using LORDETRA.My;

namespace LORDETRA
{
    internal partial class CDefaults
    {
        /// <summary>
        /// Reads back every setting that the property setters save, keeping the hard-coded
        /// default where none is stored, then sets the folders and reads the style lists.
        /// </summary>
        private void Init()
        {
            // A stored text that does not parse as a number makes the Conversions call throw,
            // which stops Init before the later settings and the style lists are read.
            mCornWidth = Conversions.ToInteger(GetSetting("CornWidth", mCornWidth));
            mCornHeight = Conversions.ToInteger(GetSetting("Cornheight", mCornHeight));
            mPLHeight = Conversions.ToInteger(GetSetting("PLHeight", mPLHeight));
            mSDFL = Conversions.ToInteger(GetSetting("sDFL", mSDFL));
            mWUnitDFL = Conversions.ToInteger(GetSetting("wunitDFL", mWUnitDFL));
            mLRailHeight = Conversions.ToInteger(GetSetting("lRailHeight", mLRailHeight));
            mSurfHeight = Conversions.ToInteger(GetSetting("surfHeight", mSurfHeight));
            mDetail3D = Conversions.ToInteger(GetSetting("Detail3D", mDetail3D));
            // Grid sizes and room flags are shorts, so a stored number outside -32768 to 32767
            // will not convert.
            mGridX = Conversions.ToShort(GetSetting("GridX", mGridX));
            mGridY = Conversions.ToShort(GetSetting("GridY", mGridY));
            mFlags = Conversions.ToShort(GetSetting("RoomFlags", mFlags));
            // Booleans are held as their text, such as "True", which ToBoolean reads back; a
            // numeric text reads as true unless it is zero.
            mShowDims = Conversions.ToBoolean(GetSetting("ShowDims", mShowDims));
            mDisplayInches = Conversions.ToBoolean(GetSetting("Inches", mDisplayInches));
            mAmbient = Conversions.ToInteger(GetSetting("Ambient", mAmbient));
            mDiffuse = Conversions.ToInteger(GetSetting("Diffuse", mDiffuse));
            mAutoWorktop = Conversions.ToBoolean(GetSetting("AutoWorktop", mAutoWorktop));
            mUseHW = Conversions.ToBoolean(GetSetting("UseHW", mUseHW));
            // Enums are stored as their integer value and cast back without a check, so a number
            // with no named member passes through unchanged.
            mSize3D = (winsize)Conversions.ToInteger(GetSetting("Size3D", (int)mSize3D));
            mInitialView = (InitialViewType)Conversions.ToInteger(GetSetting("InitialView", (int)mInitialView));
            mReflections = Conversions.ToBoolean(GetSetting("Reflections", mReflections));
            mAddVAT = Conversions.ToBoolean(GetSetting("AddVAT", mAddVAT));
            mVATRate = Conversions.ToSingle(GetSetting("VATRate", mVATRate));
            mCurrency = GetSetting("Currency", mCurrency);
            mShow3DMsg = Conversions.ToBoolean(GetSetting("Show3DMsg", mShow3DMsg));
            mWorktopOverhang = Conversions.ToInteger(GetSetting("WorktopOverhang", mWorktopOverhang));
            mPrintUnitCodes = Conversions.ToBoolean(GetSetting("PrintUnitCodes", mPrintUnitCodes));
            mHighResPrinting = Conversions.ToBoolean(GetSetting("HighResPrinting", mHighResPrinting));
            mShow16BitMsg = Conversions.ToBoolean(GetSetting("Show16BitMsg", mShow16BitMsg));
            mAlignCarcass = Conversions.ToBoolean(GetSetting("AlignCarcass", mAlignCarcass));
            mExportExtras = Conversions.ToBoolean(GetSetting("ExportExtras", mExportExtras));
            mExportPrices = Conversions.ToBoolean(GetSetting("ExportPrices", mExportPrices));

            // The user's own files, textures among them, live in a folder of the program's name
            // under My Documents.
            mStorePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + MyProject.Application.Info.Title;
            // Neither folder comes from the settings, so both start under My Documents on every
            // run.
            mFileDirectory = mStorePath;

            // The lists are read last, after every setting and both folders are in place.
            ReadDoorStyles();
            ReadHandleStyles();
            ReadViews();
            ReadDoorTypes();
        }

        private string GetSetting(string key, object defaultValue)
        {
            // Reads the key from the Settings section under the application's title, and returns
            // the default text when the key is missing.
            return Interaction.GetSetting(MyProject.Application.Info.Title, "Settings", key, Conversions.ToString(defaultValue));
        }
    }
}
