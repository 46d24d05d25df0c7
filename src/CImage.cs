/*
 * Holds an image as a raw byte buffer with its width, height and bytes per pixel, loaded either
 * from an asset stream with a small header or from a picture that GDI+ can decode. Pictures are
 * shrunk to the largest power-of-two square that fits, flipped vertically as their pixels are
 * copied out, and have their first and third bytes swapped; assets are read as stored. The pixel
 * methods then edit that buffer in place, and BrickTile sends it through GDI+ to build a staggered
 * tile and reload it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using LORDETRA;

namespace LORDETRA
{
    internal class CImage
    {
        public short Width
        {
            get
            {
                return bitmapWidth;
            }
        }

        public short Height
        {
            get
            {
                return bitmapHeight;
            }
        }

        public short BytesPerPixel
        {
            get
            {
                return bytesPP;
            }
        }

        public byte[] BitmapData
        {
            get
            {
                // Returns the internal array itself, so any change a caller makes to it changes
                // this image.
                return imageData;
            }
        }

        public CImage(string imageFile, bool inBuilt)
            : this(modMain.GetAsset(imageFile), inBuilt)
        {
        }

        public CImage(Stream imageStream, bool inBuilt)
        {
            if (inBuilt)
            {
                // read asset
                BinaryReader br = new BinaryReader(imageStream);
                try
                {
                    // The header is three Int16 values, bytes per pixel then width then height,
                    // followed by the pixels; for example 3, 64, 64 gives 3*64*64 = 12288 bytes to
                    // read.
                    this.bytesPP = br.ReadInt16();
                    this.bitmapWidth = br.ReadInt16();
                    this.bitmapHeight = br.ReadInt16();
                    this.bitmapSize = checked(this.bytesPP * this.bitmapWidth * this.bitmapHeight);
                    this.imageData = br.ReadBytes(this.bitmapSize);
                }
                catch (Exception ex)
                {
                    // A short stream or an overflowing size ends up here; the error is recorded
                    // and cleared, so the object is still built with whatever fields were already
                    // set.
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }
                finally
                {
                    // Closing the reader also closes the asset stream it wraps.
                    br.Close();
                }
            }
            else
            {
                // read bitmap
                Bitmap source = new Bitmap(imageStream);
                // Resizing first gives a square power-of-two image in 24-bit format, so the later
                // 3-byte channel swap matches the layout.
                Bitmap bitmap = ResizeImage(source);
                source.Dispose();
                imageStream.Close();

                LoadFromBitmap(bitmap);
                SwapChannels();
                bitmap.Dispose();
            }
        }

        // image variables
        private short bytesPP;
        private short bitmapWidth;
        private short bitmapHeight;
        /// <summary>
        /// Equals bytesPP*width*height and is the range the pixel loops walk; imageData can be
        /// longer because it is sized from the locked stride.
        /// </summary>
        private int bitmapSize;
        private byte[] imageData;

        private void LoadFromBitmap(Bitmap bitmap)
        {
            Bitmap bitMap = bitmap;

            // Rotating 180 degrees and then flipping on X is a vertical flip, so the first row
            // copied is the bitmap's bottom row; this changes the caller's bitmap in place.
            bitMap.RotateFlip(RotateFlipType.Rotate180FlipX);

            // Bits per pixel divided by 8, e.g. 24 gives 3 and 32 gives 4.
            this.bytesPP = (short)Math.Round(Image.GetPixelFormatSize(bitMap.PixelFormat) / 8.0);
            this.bitmapWidth = (short)bitMap.Width;
            this.bitmapHeight = (short)bitMap.Height;
            this.bitmapSize = checked(this.BytesPerPixel * this.bitmapWidth * this.bitmapHeight);

            try
            {
                BitmapData bitmapData = bitMap.LockBits(new Rectangle(0, 0, bitMap.Width, bitMap.Height), ImageLockMode.ReadOnly, bitMap.PixelFormat);
                this.imageData = new byte[checked(bitmapData.Height * bitmapData.Stride) + 1];
                // Copies every row including any stride padding, so the buffer holds height*stride
                // bytes.
                Marshal.Copy(bitmapData.Scan0, this.imageData, 0, checked(bitmapData.Height * bitmapData.Stride));
                bitMap.UnlockBits(bitmapData);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        public void SwapChannels()
        {
            // Works in 3-byte steps over bitmapSize, e.g. 12 bytes gives i = 0, 3, 6, 9, swapping
            // bytes 0 and 2 of each group; GDI+ stores 24-bit pixels as blue, green, red, so this
            // turns them into red, green, blue.
            int stop = checked(this.bitmapSize - 3);
            for (int i = 0; i <= stop; i = checked(i + 3))
            {
                byte b = imageData[i];
                imageData[i] = imageData[checked(i + 2)];
                imageData[checked(i + 2)] = b;
            }
        }

        public void Invert()
        {
            int stop = checked(this.bitmapSize - 1);
            for (int i = 0; i <= stop; i = checked(i + 1))
            {
                imageData[i] = (byte)(255 - imageData[i]);
            }
        }

        public void HalfBrightness()
        {
            int stop = checked(this.bitmapSize - 1);
            for (int i = 0; i <= stop; i = checked(i + 1))
            {
                // Adding 0.5 before rounding makes 255 become 128, while 0 stays 0.
                imageData[i] = (byte)Math.Round(imageData[i] / 2.0 + 0.5);
            }
        }

        public void BrickTile()
        {
            // create small bitmap
            Bitmap smallbitmap = new Bitmap(this.bitmapWidth, this.bitmapHeight, CImage.GetPixelFormat(this.bytesPP));
            BitmapData smallbitmapdata = smallbitmap.LockBits(new Rectangle(0, 0, smallbitmap.Width, smallbitmap.Height), ImageLockMode.WriteOnly, smallbitmap.PixelFormat);
            Marshal.Copy(this.imageData, 0, smallbitmapdata.Scan0, this.bitmapSize);
            smallbitmap.UnlockBits(smallbitmapdata);

            // create bigger bitmap
            Bitmap bitmap = new Bitmap(this.bitmapWidth * 2, this.bitmapHeight * 2, PixelFormat.Format24bppRgb);
            Graphics g = System.Drawing.Graphics.FromImage(bitmap);

            g.DrawImage(smallbitmap, 0, 0, this.bitmapWidth, this.bitmapHeight);
            g.DrawImage(smallbitmap, this.bitmapWidth, 0, this.bitmapWidth, this.bitmapHeight);

            // The second row is shifted by half a width: for a 64-pixel image the copies start at
            // -32, 32 and 96, and the parts outside 0 to 128 are clipped, giving a staggered brick
            // pattern.
            g.DrawImage(smallbitmap, (int)Math.Round((short)-this.bitmapWidth / 2.0), this.bitmapHeight, this.bitmapWidth, this.bitmapHeight);
            g.DrawImage(smallbitmap, (int)Math.Round(this.bitmapWidth / 2.0), this.bitmapHeight, this.bitmapWidth, this.bitmapHeight);
            g.DrawImage(smallbitmap, (int)Math.Round(this.bitmapWidth * 1.5), this.bitmapHeight, this.bitmapWidth, this.bitmapHeight);

            // reload image data
            LoadFromBitmap(bitmap);

            // tidy up
            g.Dispose();
            smallbitmap.Dispose();
            bitmap.Dispose();
        }

        public static PixelFormat GetPixelFormat(short bytesPerPixel)
        {
            PixelFormat fToReturn;
            if (bytesPerPixel == 1)
            {
                fToReturn = PixelFormat.Format8bppIndexed;
            }
            else if (bytesPerPixel == 2)
            {
                fToReturn = PixelFormat.Format16bppGrayScale;
            }
            else if (bytesPerPixel == 3)
            {
                fToReturn = PixelFormat.Format24bppRgb;
            }
            else
            {
                // Any value other than 1, 2 or 3, including 0, falls through to 32-bit ARGB.
                fToReturn = PixelFormat.Format32bppArgb;
            }

            return fToReturn;
        }

        public static Bitmap ResizeImage(Bitmap image, int width = 0, int height = 0)
        {
            // A width or height of 0 means the source's own size is used.
            if (width == 0)
            {
                width = image.Width;
            }
            if (height == 0)
            {
                height = image.Height;
            }

            int size = Math.Min(width, height);
            int creationSize = 1;
            // Finds the largest power of two that is not above the smaller side, e.g. 300x200
            // gives 128; the result is always square.
            while (creationSize * 2 <= size)
            {
                creationSize *= 2;
            }

            var destRect = new Rectangle(0, 0, creationSize, creationSize);
            var destImage = new Bitmap(creationSize, creationSize, PixelFormat.Format24bppRgb);

            Graphics graphics = Graphics.FromImage(destImage);
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            using (ImageAttributes wrapMode = new ImageAttributes())
            {
                // Mirroring at the edges lets bicubic sampling near the border read reflected
                // pixels instead of the empty background.
                wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
            }

            graphics.Dispose();

            return destImage;
        }
    }

    /// <summary>
    /// Minimal contract for wall items: a bounding box, a point hit test and a selected flag.
    /// </summary>
    public abstract class CWallItem
    {
        public abstract RectangleF BoundingBox();
        public abstract bool OnMe(float X, float Y);
        public abstract bool Selected { get; set; }
    }
}
