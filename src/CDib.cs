/*
 * Wraps a 24-bit GDI DIB section held in its own memory device context. CreateDIB fills the shared
 * BITMAPINFO, creates the DC and bitmap and stores the pixel address in ptr, so it must run before
 * the other methods. Callers draw into the returned DC. PaintDIB or PrintDIB then stretch the
 * stored bits onto another DC, and SaveBitmap writes them to test.bmp. CleanUp restores the DC's
 * earlier bitmap and releases both GDI objects.
 */
using System;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace LORDETRA
{
	internal class CDib
	{
		/// <summary>
		/// Address of the pixel bits, written by CreateDIBSection and read by StretchDIBits and
		/// CopyMemory; it stays zero until CreateDIB succeeds.
		/// </summary>
		private int ptr;
		private CDib.BITMAPINFO bi;
		private IntPtr hBmp;
		private IntPtr hdc;
		/// <summary>
		/// Bitmap selected in hdc before the DIB. CleanUp selects it back so that the DIB is out of
		/// the DC when it is deleted.
		/// </summary>
		private IntPtr hBmpOld;
		private const int BI_RGB = 0;
		private const int DIB_RGB_COLORS = 0;
		private const int SRCCOPY = 13369376;

		[DllImport("gdi32", EntryPoint = "SelectObject", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

		[DllImport("gdi32", EntryPoint = "DeleteObject", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern bool DeleteObject(IntPtr hObject);

		[DllImport("gdi32", EntryPoint = "DeleteDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32", EntryPoint = "CreateCompatibleDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32", EntryPoint = "StretchDIBits", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int StretchDIBits(IntPtr hdc, int X, int Y, int dx, int dy, int SrcX, int SrcY, int wSrcWidth, int wSrcHeight, int lpBits, ref CDib.BITMAPINFO lpBitsInfo, int wUsage, int dwRop);

		[DllImport("gdi32", EntryPoint = "CreateDIBSection", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern IntPtr CreateDIBSection(IntPtr hdc, ref CDib.BITMAPINFO pBitmapInfo, int un, ref int lplpVoid, int handle, int dw);

		[DllImport("kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern void CopyMemory(ref byte hpvDest, int hpvSource, int cbCopy);

		public IntPtr CreateDIB(int W, int H)
		{
			this.bi.bmiHeader.biSize = Strings.Len(this.bi.bmiHeader);
			this.bi.bmiHeader.biWidth = W;
			this.bi.bmiHeader.biHeight = H;
			this.bi.bmiHeader.biPlanes = 1;
			this.bi.bmiHeader.biBitCount = 24;
			this.bi.bmiHeader.biCompression = BI_RGB;
			// Each row is padded to a multiple of four bytes.
			this.bi.bmiHeader.biSizeImage = checked((W * 3 + 3) / 4 * 4 * H);
			this.hdc = CDib.CreateCompatibleDC(IntPtr.Zero);
			// ptr receives the address of the bitmap's pixel memory; biHeight is positive, so rows
			// are stored bottom-up.
			this.hBmp = CDib.CreateDIBSection(this.hdc, ref this.bi, DIB_RGB_COLORS, ref this.ptr, 0, 0);
			IntPtr result;
			if (this.hBmp != IntPtr.Zero)
			{
				this.hBmpOld = CDib.SelectObject(this.hdc, this.hBmp);
				result = this.hdc;
			}
			else
			{
				// On failure a zero handle is returned, but hdc still holds the created DC, which
				// CleanUp deletes.
				result = default(IntPtr);
			}
			return result;
		}

		public void PaintDIB(ref IntPtr hdc, int W, int H)
		{
			// The whole source bitmap is stretched to W by H at the origin.
			CDib.StretchDIBits(hdc, 0, 0, W, H, 0, 0, this.bi.bmiHeader.biWidth, this.bi.bmiHeader.biHeight, this.ptr, ref this.bi, DIB_RGB_COLORS, SRCCOPY);
		}

		public void PrintDIB(IntPtr hdc, int L, int T, int W, int H)
		{
			CDib.StretchDIBits(hdc, L, T, W, H, 0, 0, this.bi.bmiHeader.biWidth, this.bi.bmiHeader.biHeight, this.ptr, ref this.bi, DIB_RGB_COLORS, SRCCOPY);
		}

		public void SaveBitmap()
		{
			ProjectData.ClearProjectError();
			int f = 0;
			try
			{
				CDib.BITMAPFILEHEADER bf = default(CDib.BITMAPFILEHEADER);
				bf.bfType = 19778;
				// bfSize adds the file header, the BITMAPINFO (header plus one RGBQUAD) and the
				// pixel bytes. bfOffBits leaves out the pixels, so the pixels start right after
				// the written BITMAPINFO.
				bf.bfSize = checked(Strings.Len(bf) + Strings.Len(this.bi) + this.bi.bmiHeader.biSizeImage);
				bf.bfOffBits = checked(Strings.Len(bf) + Strings.Len(this.bi));
				// Rows are padded, so with W=10 each row takes 32 bytes.
				int n = this.bi.bmiHeader.biSizeImage;
				// If CreateDIB was never called, n is zero and Data is empty, so Data[0] throws
				// and the catch below absorbs it.
				byte[] Data = new byte[checked(n - 1 + 1)];
				CDib.CopyMemory(ref Data[0], this.ptr, n);
				// Deleting first keeps the binary writes from leaving bytes of an older, longer
				// file at the end.
				if (modFunctions.FileExists("test.bmp"))
				{
					FileSystem.Kill("test.bmp");
				}
				f = FileSystem.FreeFile();
				FileSystem.FileOpen(f, "test.bmp", OpenMode.Binary, OpenAccess.Default, OpenShare.Default, -1);
				FileSystem.FilePut(f, bf, -1L);
				FileSystem.FilePut(f, this.bi, -1L);
				// The two false arguments write the array as raw bytes, with no array descriptor
				// ahead of it.
				FileSystem.FilePut(f, Data, -1L, false, false);
				int[] fileNumbers = new int[1];
				fileNumbers[0] = f;
				FileSystem.FileClose(fileNumbers);
			}
			catch (Exception projectError)
			{
				// The error is recorded, the file number is closed and the error is cleared, so
				// failures in the try block are not passed to the caller.
				ProjectData.SetProjectError(projectError);
				int[] fileNumbers = new int[1];
				fileNumbers[0] = f;
				FileSystem.FileClose(fileNumbers);
				ProjectData.ClearProjectError();
			}
		}

		public void CleanUp()
		{
			if (this.hdc != IntPtr.Zero)
			{
				if (this.hBmp != IntPtr.Zero)
				{
					CDib.SelectObject(this.hdc, this.hBmpOld);
					CDib.DeleteObject(this.hBmp);
				}
				CDib.DeleteDC(this.hdc);
			}
		}

		private struct BITMAPFILEHEADER
		{
			public short bfType;
			public int bfSize;
			public short bfReserved1;
			public short bfReserved2;
			public int bfOffBits;
		}

		/// <summary>
		/// A 24-bit BI_RGB bitmap needs no palette. The single RGBQUAD stays zero but is still
		/// counted in the file offsets and written by SaveBitmap.
		/// </summary>
		private struct BITMAPINFO
		{
			public CDib.BITMAPINFOHEADER bmiHeader;
			public CDib.RGBQUAD bmiColors;
		}

		private struct BITMAPINFOHEADER
		{
			public int biSize;
			public int biWidth;
			public int biHeight;
			public short biPlanes;
			public short biBitCount;
			public int biCompression;
			public int biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public int biClrUsed;
			public int biClrImportant;
		}

		private struct RGBQUAD
		{
			public byte rgbBlue;
			public byte rgbGreen;
			public byte rgbRed;
			public byte rgbReserved;
		}
	}
}
