/*
 * Provides static helpers for enum descriptions, bool and uint conversion, bracketed hex dumps,
 * and extracting packed 24-bit pixel bytes from a bitmap. PrintFontSettings uses the bool and uint
 * pair to move its style flags into and out of a native struct. GetRaw24FromBitmap drives the
 * image path: CopyBitmapFix24 makes a 24bpp copy, ToFormat24bppRgb redraws that copy and swaps it
 * in, and then the pixels are locked and repacked.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Custom.CalriNo
{
    [Obfuscation(Feature = "preserve-identity")]
    internal static class GenericFunctions
    {
        /// <summary>
        /// returns the description attribute of an enum value, or its name when it has none
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToDescription(this Enum value) 
        {
            // Looks up the enum field named by the value and reads its DescriptionAttribute
            // entries.
            DescriptionAttribute[] attributes = 
            (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length == 0)
                return value.ToString();
            else
                return attributes[0].Description;
        }

        /// <summary>
        /// Cast Bool to UInt32
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static uint BoolToUInt32(bool value)
        {
            if (value)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Cast UInt32 to bool
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool UInt32ToBool(uint value)
        {
            // Any nonzero value gives true, so 2 and 0xFFFFFFFF both map to true.
            if (value == 0)
                return false; 
            else
                return true;
        }

        /// <summary>
        /// Convert buffer to string
        /// </summary>
        /// <param name="bBuffer"></param>
        /// <returns></returns>
        public static string ByteBufferToHexString(byte[] bBuffer)
        {
            string strBuffer = "";
            int i;
            for (i = 0; i < bBuffer.Length; i++)
            {
                // Each byte becomes two uppercase hex digits in brackets, so {0x0A, 0xFF} gives
                // [0A][FF], and an empty buffer gives an empty string.
                strBuffer = strBuffer + "[" + String.Format("{0:X2}", bBuffer[i]) + "]";
            }
            return strBuffer;
        }

        /// <summary>
        /// Disposes the bitmap passed in and points the ref variable at a new 24bpp copy, so other
        /// references to the old bitmap must not be used afterwards.
        /// </summary>
        public static void ToFormat24bppRgb(ref System.Drawing.Bitmap currentBitmap)
        {
            Bitmap bmpFixed = new Bitmap(currentBitmap.Width, currentBitmap.Height, PixelFormat.Format24bppRgb);
            using (Graphics gr = Graphics.FromImage(bmpFixed))
            {
                var rectDest = new System.Drawing.Rectangle(0, 0, currentBitmap.Width, currentBitmap.Height);
                // Draws at native pixel size clipped to the rectangle, so nothing is scaled.
                gr.DrawImageUnscaledAndClipped(currentBitmap, rectDest);
            }
            currentBitmap.Dispose();
            currentBitmap = CopyBitmapFix24(bmpFixed);
            bmpFixed.Dispose();
        }

        public static Bitmap CopyBitmapFix24(Bitmap source)
        {
            Bitmap outBitmap = null;
            try
            {
                lock (source)
                {
                    Rectangle SourceRegion = new Rectangle(0, 0, source.Width, source.Height);
                    outBitmap = new Bitmap(SourceRegion.Width, SourceRegion.Height, PixelFormat.Format24bppRgb);
                    // A bitmap made in memory has no resolution under libgdiplus, and SetResolution
                    // refuses 0: the failure would leave the copy blank.
                    if (source.HorizontalResolution > 0 && source.VerticalResolution > 0)
                    {
                        outBitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
                    }
                    Graphics grOut = Graphics.FromImage(outBitmap);

                    // A destination rectangle equal to the pixel size copies pixels one to one,
                    // whatever the source DPI.
                    grOut.DrawImage(source, SourceRegion);
                    grOut.Dispose();
                }
            }
            catch (Exception)
            {
            }
            // An exception inside the try is swallowed, and the caller gets outBitmap as it stood,
            // which is null if it was never created.
            return outBitmap;
        }

        public static byte[] GetRaw24FromBitmap(Bitmap bmp, ref UInt32 uiWidth, ref UInt32 uiHeight)
        {
            Bitmap t_bmp = CopyBitmapFix24(bmp);
            ToFormat24bppRgb(ref t_bmp);

            BitmapData bmpData = t_bmp.LockBits(new Rectangle(0, 0, t_bmp.Width, t_bmp.Height),
                                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            int pixelSize = Image.GetPixelFormatSize(t_bmp.PixelFormat) / 8;
            byte[] buffer = new byte[bmpData.Stride * t_bmp.Height];

            Marshal.Copy(bmpData.Scan0, buffer, 0, buffer.Length);
            t_bmp.UnlockBits(bmpData);
            int newWidth = (t_bmp.Width * 3);
            byte[] newRaw = new byte[newWidth * t_bmp.Height];
            for (int i = 0; i < t_bmp.Height; i++)
            {
                // Stride is padded to a multiple of four, so each row copies only Width*3 bytes in
                // blue, green, red order. A 5-pixel row keeps 15 of its 16 bytes, and a 5 x 2
                // image gives 30 bytes.
                Array.Copy(buffer, i * bmpData.Stride, newRaw, i * newWidth, newWidth);
            }
            uiWidth = (uint)t_bmp.Width;
            uiHeight = (uint)t_bmp.Height;
            t_bmp.Dispose();
            return newRaw;
        }
    }

}
