/*
 * Holds the program's shared state, file loading and startup. Main creates the defaults, the 2D
 * drawing object and the selection, reads a DebugMode app setting, and runs the main form. Assets
 * such as textures are located through ExpandAssetPath and read either from disk or, after a
 * package was opened, from the zip in ArchiveAssets. LoadFile picks package or plain file by
 * extension and hands a stream to ImportFile. ImportFile swaps in a new CRoom and puts the old one
 * back when reading fails. The class also declares the shared value types, colour codes and flag
 * masks.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using LORDETRA.My;
using LORDETRA.My.Resources;
using Ionic.Zip;

namespace LORDETRA
{
	internal static class modMain
	{
		public struct TListItem
		{
			public string Text;
			public string Description;
			public int RecNo;

			public TListItem(string _Text, string _Description, int _RecNo)
			{
				Text = _Text;
				Description = _Description;
				RecNo = _RecNo;
			}


			/// <summary>
			/// A null or empty Description, compared case-insensitively, yields just Text;
			/// otherwise a tab separates Text and Description.
			/// </summary>
			public override string ToString()
			{
				if (Operators.CompareString(Description, "", true) == 0)
					return Text;
				return Text + "\t" + Description;
			}
		}

		public struct POINTAPI
		{
			// standard
			public int X;
			public int Y;
		}

		public struct Plane3D
		{
			// Planar equation
			public double a;
			public double B;
			public double c;
			public double D;
		}

		public struct Point2D
		{
			public double X;
			public double Y;
		}

		public struct Point3D
		{
			public float X;
			public float Y;
			public float Z;
		}

		public struct TExtra
		{
			public string Code;
			public string Description;
			public float Cost;
			public bool FixedCost;
		}

		public struct TPolylineF
		{
			public int cPts;
			public PointF[] P;
		}



		public const double PI = 3.14159265358979;
		public static bool Printing;
		public static bool FullVersion;
		/// <summary>
		/// These three are set by ImportFile from each opened file's header and stay set after a
		/// refused file, so other code can inspect them.
		/// </summary>
		public static short FileFormatVersion;
		public static short FileAppVersion;
		public static short FileAppMinorVersion;

		public enum colType
		{
			colCEILING = 0,
			colBASE = 1,
			colWORKTOP = 2,
			colFLOOR = 3,
			colWALL = 4,
			colAPP = 5,
			colDOOR = 6,
			colTILE = 7,
			colOVEN = 8,
			colUDOOR = 9,
			colUHANDLE = 10,
			colPLINTH = 11,
			colRAIL = 12,
			colCORNICE = 13,
			colSPOTLIGHT = 14,
			colDOWNLIGHT = 15,
			colSTEEL = 999,
			colWHITE = 1000,
			colWICKER = 1001,
			colGLASS = 1002,
			colBRICK = 1003,
			colBASEX = 1004,
			colGRAY = 1005,
			colBLACK = 1006,
			colBOARD = 1007,
			colSOCKETS = 1008,
			colRADIATOR = 1009,
			colBEAR = 1010,
			colBED = 1011,
			colCURTAINS = 1012,
			colBRACKET = 1013,
			colDOORLINER = 1014,
			colFASCIABACK = 1015,
			colCOOKER = 1016,
			colSINK = 1017,
			colBATH = 1018,
			colBLOCK = 1019
		}

		// initialised programatically
		public static frm_Display FMain;
		public static ZipFile ArchiveAssets; // stays Nothing during normal operation
		public static drawClass2D Draw2D;
		public static CDefaults Def;
		/// <summary>
		/// ImportFile replaces Room on every load, so a reference taken to the old room still
		/// points at the old object.
		/// </summary>
		public static CRoom Room = new CRoom();
		public static CStyleManager cMan = new CStyleManager();
		public static CSnap SnapMan = new CSnap();
		public static CFaceBuilder FaceBuilder;
		public static CScene Scene;
		public static CSelection Selection;
		private static CRoom tmpRoom;
		public const string sEmpty = "";
		public const int CSEGS = 9;

		// Effects Bitmasks
		public const short pfOMIT_SHADOW = 1;
		public const short pfPROJECT_SHADOW = 2;
		public const short pfTILEA = 0x4;
		public const short pfTILEB = 0x8;
		public const short pfHAND_TEXTURE = 0x10;
		public const short pfROTATE_TEXTURE = 0x20;
		public const short pfMASK = 0x40;
		public const short pfFACE = 0x80;
		public const short pfBUMP = 0x100;
		public const short pfSHOW_SPOTS = 0x200;
		public const short pfMIRROR = 0x400;
		public const short pfGLASS = 0x800;
		public const short pfTILEC = 0x1000;
		public const short pfTRANSPARENCY = 0x2000;
		// Flags of faces that stand free of the room: tiled by their own spacing, and seen from
		// both sides.
		public const short InPoly = pfTILEA;
		/// <summary>
		/// Each flag is a single bit, so flags combine with |; 0x4000 is the highest bit a positive
		/// short can hold.
		/// </summary>
		public const short PolyDblSided = 0x4000;

		// Render bitmasks
		public const short rfLRAIL = 0x1;
		public const short rfLEGS = 0x2;
		public const short rfROBE_FILLU = 0x4;
		public const short rfROBE_FILLW = 0x8;
		public const short rfROBE_FULLHT = 0x10;
		public const short rfTD175 = 0x20;
		public const short rfROBE_HANDLEH = 0x40;
		public const short rfBU_HANDLEH = 0x80;
		public const short rfBU_HANDLEM = 0x100;
		public const short rfPLINTH_NONE = 0x200;


		public static string VersionName()
		{
			string sOut = "";
			sOut = sOut + Conversions.ToString(MyProject.Application.Info.Version.Major) + ".";
			sOut = sOut + Conversions.ToString(MyProject.Application.Info.Version.Minor) + ".";
			sOut = sOut + Conversions.ToString(MyProject.Application.Info.Version.Revision);
			return sOut;
		}

		/// <summary>
		/// Windows Forms requires the single-threaded apartment on the UI thread for dialogs and
		/// clipboard work.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			// Def must exist before CheckColorDepth, which reads Def.Show16BitMsg.
			Def = new CDefaults();
			CheckColorDepth();
			Draw2D = new drawClass2D();
			Selection = new CSelection();

			bool debugMode = false;
			try
			{
				// A missing key makes ToString throw on null, and a non-boolean value makes
				// ToBoolean throw; both are caught, so debugMode stays false.
				debugMode = Conversions.ToBoolean(ConfigurationManager.AppSettings["DebugMode"].ToString());
			}
			catch { }


			FMain = new frm_Display();
			FMain.Init(debugMode);
			Application.Run(FMain);
		}

		// --------------------------------------------------------
		// File operations
		// --------------------------------------------------------
		public static void LogMessage(string message)
		{
			// Messages sent before FMain exists are dropped.
			if (FMain != null)
				FMain.LogMessage(message);
		}

		public static bool AssetExists(string Filename)
		{
			// Looks in the open package when there is one and on disk otherwise; the two modes
			// expand the name differently.
			if (ArchiveAssets != null) // --------------   ARCHIVE
			{
				Filename = ExpandAssetPath(Filename, true).ToLower();
				return !(ArchiveAssets[Filename] == null);
			}
			else // ------------------------------------   NORMAL
			{
				Filename = ExpandAssetPath(Filename);
				return File.Exists(Filename);
			}
		}

		// ExpandAssetPath
		// - called before loading or checking all textures/models
		//	from [app_path]\Resources\Textures for standard library textures
		//	or [user_path]\Resources\Textures for user's own textures

		public static string ExpandAssetPath(string fileName, bool archivedPath = false)
		{
			// Lower-case tokens are first raised to upper case so each branch tests one spelling.
			// For example, "[app_path]\\Wood.jpg" becomes "\\Textures\\Wood.jpg" in a package and
			// AppPath() + "\\Textures\\Wood.jpg" on disk. A name without a token is appended to
			// AppPath() on disk but left as it is for a package.
			fileName = fileName.Replace("[user_path]", "[USER_PATH]");
			fileName = fileName.Replace("[app_path]", "[APP_PATH]");
			if (archivedPath)
			{
				fileName = fileName.Replace("[USER_PATH]", "\\Textures\\User");
				fileName = fileName.Replace("[APP_PATH]", "\\Textures");
			}
			else
			{
				if (fileName.StartsWith("[USER_PATH]"))
					fileName = fileName.Replace("[USER_PATH]", Def.StorePath + "\\Textures");
				else if (fileName.StartsWith("[APP_PATH]"))
					fileName = fileName.Replace("[APP_PATH]", modFunctions.AppPath() + "\\Textures");
				else
					fileName = modFunctions.AppPath() + fileName;
			}
			return fileName;
		}

		public static Stream GetAsset(string Filename)
		{
			// Retrieve a stream for file access, caller must dispose unless nothing returned
			var output = new MemoryStream();
			if (ArchiveAssets != null) // --------------   ARCHIVE
			{
				Filename = ExpandAssetPath(Filename, true).ToLower();
				ArchiveAssets[Filename].Extract(output);
			}
			else // ------------------------------------   NORMAL
			{
				Filename = ExpandAssetPath(Filename);
				using (Stream input = File.Open(Filename, FileMode.Open, FileAccess.Read))
				{
					CopyToStream(input, output);
				}
			}
			// The whole asset is copied into memory and rewound, so callers read it from the
			// start.
			output.Position = 0;
			return output;
		}

		/// <summary>
		/// Copies in 1 KB chunks until Read returns 0 and leaves output positioned at its end.
		/// </summary>
		public static void CopyToStream(Stream input, Stream output)
		{
			byte[] buffer = new byte[1024];
			int len = 1024;
			while (true)
			{
				len = input.Read(buffer, 0, len);
				if (len == 0)
					break;
				output.Write(buffer, 0, len);
			}
		}


		// if filename has the export extension then open it as package
		public static bool LoadFile(string Filename)
		{
			bool result = default;
			// The previous package is kept so it can be restored or disposed once the outcome is
			// known.
			ZipFile lastAssets = ArchiveAssets;
			try
			{
				// The extension is compared without its dot and ignoring case. A name with no
				// extension makes Substring(1) throw, which is reported as an opening error. A
				// package must contain an entry named "Design." plus FileExt.
				if (Operators.CompareString(System.IO.Path.GetExtension(Filename).Substring(1), Def.ExportExt, true) == 0)
				{
					LogMessage("Opening archive... " + Filename);
					ArchiveAssets = new ZipFile(Filename);
					var ms = new MemoryStream();
					ArchiveAssets["Design." + Def.FileExt].Extract(ms);
					ms.Position = 0;
					result = ImportFile(ms);
				}
				else
				{
					LogMessage("Opening file... " + Filename);
					ArchiveAssets = null;
					result = ImportFile(File.Open(Filename, FileMode.Open, FileAccess.Read));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error opening file...\r\n\r\n" + ex.Message);
			}
			// The assets go with the room: a failed load keeps the old design's package open,
			// a good one closes it.
			ZipFile unused = result ? lastAssets : ArchiveAssets;
			if (!result)
				ArchiveAssets = lastAssets;
			if (unused != null && unused != ArchiveAssets)
				unused.Dispose();
			return result;
		}

		private static bool ImportFile(Stream input)
		{
			bool result = default;
			// FileRead fills a fresh room; the catch restores lastRoom and redraws it.
			CRoom lastRoom = Room;
			Room = new CRoom();

			var Bin = new CBinaryReader(input);
			try
			{
				// read type
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				short lhdr = Bin.ReadInt16();
				// Only header values 6 to 10 are accepted; from version 10 on a separate app
				// version follows, before that the header doubles as the app version. The
				// versions are read first, so that a refused file's own version is reported.
				FileFormatVersion = lhdr;
				FileAppVersion = lhdr;
				if (FileFormatVersion >= 10)
					FileAppVersion = Bin.ReadInt16();
				FileAppMinorVersion = Bin.ReadInt16();
				// For a header of 12, two more values are read before the refusal, so the message
				// shows that file's own version.
				if ((lhdr < 6) | (lhdr > 10))
					throw new Exception("Version Error");
				LogMessage("App Version v" + Conversions.ToString(FileAppVersion) + "." + Conversions.ToString(FileAppMinorVersion) + ", File Version v" + Conversions.ToString(FileFormatVersion));
				Room.FileRead(Bin, false);
				cMan.FileRead(Bin, lhdr);
				Draw2D.KillSelection();
				Draw2D.ZoomAll();
				result = true;
			}
			catch (Exception ex)
			{
				Room = lastRoom;
				Draw2D.Regen();
				FileErrorMsgBox(false, ex, Conversions.ToString(FileAppVersion) + "." + Conversions.ToString(FileAppMinorVersion));
			}
			finally
			{
				Bin.Close();
				// Dirty is cleared whether or not the load succeeded.
				Def.Dirty = false;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
			return result;
		}

		/// <summary>
		/// A message containing "Plans.def" is shown as it is. "Merge Error" and "Version Error"
		/// are mapped to fixed wording, and anything else becomes a generic read error. fMerge only
		/// chooses the title.
		/// </summary>
		private static void FileErrorMsgBox(bool fMerge, Exception ex, string Version)
		{
			MsgBoxStyle Style = Constants.vbCritical;
			string sTitle;
			if (fMerge)
				sTitle = "Merge File";
			else
				sTitle = "Open File";
			string sMsg;
			if (Strings.InStr(ex.Message, "Plans.def", Constants.vbTextCompare) > 0)
				sMsg = ex.Message;
			else
			{
				string msgErr = ex.Message;
				if (Operators.CompareString(msgErr, "Merge Error", true) == 0)
				{
					sMsg = "This file has no walls and can only be opened using Merge File";
					Style = Constants.vbInformation;
				}
				else if (Operators.CompareString(msgErr, "Version Error", true) == 0)
				{
					sMsg = "Version " + Version + " file cannot be opened in this version of " + MyProject.Application.Info.Title;
				}
				else
				{
					sMsg = "Error reading file";
				}
			}
			Interaction.MsgBox(sMsg, Style, sTitle);
		}

		public static void ReportFileReadError(string Filename, string ErrorMessage = "")
		{
			string sMsg = "Error reading file: " + Filename;
			if (Operators.CompareString(ErrorMessage, "", true) != 0)
				sMsg = sMsg + "\r\n" + ErrorMessage;
			Interaction.MsgBox(sMsg, Constants.vbCritical);
		}

		public static void ReportFileMissing(string Filename)
		{
			string sMsg = "File missing: " + Filename + "\r\nYou may have to re-install the software";
			Interaction.MsgBox(sMsg, Constants.vbCritical);
		}

		private static void AllowWrite(string Filename)
		{
			// Ensures a file is not marked read-only
			// and that it can be opened in exclusive write
			// mode. Put this code just before a file
			// open for exclusive write and
			// it will resolve a file access denied
			// error 70 if V$ application has
			// left the file open from an unclean exit.
			if (modFunctions.FileExists(Filename))
			{
				var tempattr = FileSystem.GetAttr(Filename);
				if ((tempattr & FileAttribute.ReadOnly) > 0)
					FileSystem.SetAttr(Filename, tempattr & ~FileAttribute.ReadOnly);
				// Opening read-write and closing at once makes File.Open throw here if the file is
				// still locked.
				var BinaryTmp = new BinaryWriter(File.Open(Filename, FileMode.Open, FileAccess.ReadWrite));
				BinaryTmp.Close();
			}
		}

		public static int ColorDepth()
		{
			return Screen.PrimaryScreen.BitsPerPixel;
		}

		private static void CheckColorDepth()
		{
			int depth = ColorDepth();
			// Below 16 bits the 8-bit warning always shows; at exactly 16 it shows only when
			// Def.Show16BitMsg is set; deeper modes show nothing.
			if (depth < 16)
			{
				using (var frm = new frmMessage(frmMessage.msgtype.mt8bit))
					frm.ShowDialog();
			}
			else if (depth == 16 & Def.Show16BitMsg)
			{
				using (var frm = new frmMessage(frmMessage.msgtype.mt16Bit))
					frm.ShowDialog();
			}
		}

		public static StreamReader GetStyleResource(string filename)
		{
			// Embedded resource names carry the root namespace prefix, so filename must match the
			// resource name after "LORDETRA.".
			return new StreamReader(Assembly.GetEntryAssembly().GetManifestResourceStream("LORDETRA." + filename));
		}

		public static Image LogoImage()
		{
			return Resources.VRBathroom;
		}

		public static Image SplashImage()
		{
			return Resources.Bathroom;
		}
	}
}
