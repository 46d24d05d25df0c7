// Stands in for Tao.Platform.Windows (Gdi, User, Wgl): the members COpenGL calls, done with GLX on
// Mono's X11 display. Pixel formats are a small table of generic formats, each made real by a GLX
// FBConfig with at least its bits. DCs come from the gdi32 stand-in (libgdi32.so): a context on a
// memory DC with a DIB selected renders into a GLX pbuffer of the DIB's size, whose pixels go into
// the DIB's bits when the context stops being current or is deleted.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Tao.Platform.Windows
{
    public static class Gdi
    {
        public const int PFD_TYPE_RGBA = 0;
        public const int PFD_MAIN_PLANE = 0;
        public const int PFD_DOUBLEBUFFER = 1;
        public const int PFD_DRAW_TO_WINDOW = 4;
        public const int PFD_DRAW_TO_BITMAP = 8;
        public const int PFD_SUPPORT_GDI = 16;
        public const int PFD_SUPPORT_OPENGL = 32;
        public const int PFD_GENERIC_FORMAT = 64;
        public const int PFD_GENERIC_ACCELERATED = 4096;

        // The fields COpenGL reads or sets.
        public struct PIXELFORMATDESCRIPTOR
        {
            public short nSize;
            public short nVersion;
            public int dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cAccumBits;
            public byte cDepthBits;
            public byte cStencilBits;
            public byte iLayerType;
        }

        internal const int Formats = 4;
        internal static readonly Dictionary<IntPtr, int> DCFormats = new Dictionary<IntPtr, int>();

        // Formats 1 and 2 draw to a window, double-buffered; 3 and 4 to a bitmap. 2 and 4 have 64
        // accumulation bits.
        internal static PIXELFORMATDESCRIPTOR Format(int i)
        {
            bool window = i <= 2;
            return new PIXELFORMATDESCRIPTOR
            {
                nVersion = 1, iPixelType = PFD_TYPE_RGBA, iLayerType = PFD_MAIN_PLANE,
                dwFlags = PFD_SUPPORT_OPENGL | PFD_GENERIC_FORMAT | (window ? PFD_DRAW_TO_WINDOW | PFD_DOUBLEBUFFER : PFD_DRAW_TO_BITMAP | PFD_SUPPORT_GDI),
                cColorBits = 24, cDepthBits = 16, cStencilBits = 8, cAccumBits = (byte)(i % 2 == 0 ? 64 : 0)
            };
        }

        /// <summary>
        /// Takes the first of the four formats whose drawing target matches and whose depth,
        /// stencil and accumulation bits reach the request, and returns 0 if none does; Win32
        /// instead returns the closest format, even one with fewer bits.
        /// </summary>
        public static int ChoosePixelFormat(IntPtr deviceContext, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor)
        {
            for (int i = 1; i <= Formats; i++)
            {
                PIXELFORMATDESCRIPTOR f = Format(i), p = pixelFormatDescriptor;
                if ((f.dwFlags & p.dwFlags & (PFD_DRAW_TO_WINDOW | PFD_DRAW_TO_BITMAP)) != 0 && f.cDepthBits >= p.cDepthBits && f.cStencilBits >= p.cStencilBits && f.cAccumBits >= p.cAccumBits)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Records the format and always returns true, ignoring the descriptor; Win32 fails for a
        /// window whose format is already set, while this replaces it.
        /// </summary>
        public static bool SetPixelFormat(IntPtr deviceContext, int pixelFormat, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor)
        {
            DCFormats[deviceContext] = pixelFormat;
            return true;
        }

        public static bool SwapBuffers(IntPtr deviceContext)
        {
            IntPtr window = X.DCInfo(deviceContext, out _, out _, out _);
            if (window != IntPtr.Zero)
                X.glXSwapBuffers(X.Display, window);
            return true;
        }
    }

    public static class User
    {
        public static IntPtr GetDC(IntPtr windowHandle)
        {
            return X.WindowDC(X.Display, windowHandle);
        }

        public static bool ReleaseDC(IntPtr windowHandle, IntPtr deviceContext)
        {
            Gdi.DCFormats.Remove(deviceContext);
            return X.DeleteDC(deviceContext);
        }
    }

    public static class Wgl
    {
        private class Context
        {
            public IntPtr Drawable, Pbuffer, Bits;
            public int W, H;
        }

        private static readonly Dictionary<IntPtr, Context> contexts = new Dictionary<IntPtr, Context>();
        private static IntPtr current;

        /// <summary>
        /// Returns the format count even for an index out of range, leaving ppfd as it was; Win32
        /// returns 0 for such an index.
        /// </summary>
        public static int wglDescribePixelFormat(IntPtr hdc, int ipfd, int cjpfd, ref Gdi.PIXELFORMATDESCRIPTOR ppfd)
        {
            if (ipfd >= 1 && ipfd <= Gdi.Formats)
                ppfd = Gdi.Format(ipfd);
            return Gdi.Formats;
        }

        public static IntPtr wglCreateContext(IntPtr hDc)
        {
            int format, n;
            if (!Gdi.DCFormats.TryGetValue(hDc, out format))
                return IntPtr.Zero;
            Gdi.PIXELFORMATDESCRIPTOR f = Gdi.Format(format);
            bool window = (f.dwFlags & Gdi.PFD_DRAW_TO_WINDOW) != 0;
            int a = f.cAccumBits / 4;
            // Pbuffers are double-buffered too: Mesa's softpipe does not clear a pbuffer's front buffer.
            IntPtr configs = X.glXChooseFBConfig(X.Display, X.Screen, new int[] {
                X.GLX_DRAWABLE_TYPE, window ? X.GLX_WINDOW_BIT : X.GLX_PBUFFER_BIT, X.GLX_DOUBLEBUFFER, 1,
                X.GLX_RED_SIZE, 8, X.GLX_GREEN_SIZE, 8, X.GLX_BLUE_SIZE, 8, X.GLX_DEPTH_SIZE, f.cDepthBits, X.GLX_STENCIL_SIZE, f.cStencilBits,
                X.GLX_ACCUM_RED_SIZE, a, X.GLX_ACCUM_GREEN_SIZE, a, X.GLX_ACCUM_BLUE_SIZE, a, X.GLX_ACCUM_ALPHA_SIZE, a, 0 }, out n);
            if (n == 0)
                return IntPtr.Zero;
            IntPtr config = Marshal.ReadIntPtr(configs);
            X.XFree(configs);
            var c = new Context();
            c.Drawable = X.DCInfo(hDc, out c.W, out c.H, out c.Bits);
            if (c.Bits != IntPtr.Zero)
                c.Drawable = c.Pbuffer = X.glXCreatePbuffer(X.Display, config, new int[] { X.GLX_PBUFFER_WIDTH, c.W, X.GLX_PBUFFER_HEIGHT, c.H, 0 });
            IntPtr rc = X.glXCreateNewContext(X.Display, config, X.GLX_RGBA_TYPE, IntPtr.Zero, true);
            contexts[rc] = c;
            return rc;
        }

        /// <summary>
        /// hDc is ignored: the context draws to the drawable chosen when it was created. An unknown
        /// context throws here, where Win32 returns false.
        /// </summary>
        public static bool wglMakeCurrent(IntPtr hDc, IntPtr newContext)
        {
            Context c;
            // Leaving a DIB's context: its picture goes into the DIB's bits (BGR, bottom-up rows
            // padded to 4 bytes, as glReadPixels packs them).
            if (current != IntPtr.Zero && contexts.TryGetValue(current, out c) && c.Bits != IntPtr.Zero)
            {
                X.glPixelStorei(X.GL_PACK_ALIGNMENT, 4);
                X.glReadPixels(0, 0, c.W, c.H, X.GL_BGR, X.GL_UNSIGNED_BYTE, c.Bits);
            }
            current = newContext;
            return X.glXMakeCurrent(X.Display, newContext == IntPtr.Zero ? IntPtr.Zero : contexts[newContext].Drawable, newContext);
        }

        /// <summary>
        /// An unknown context throws KeyNotFoundException here, where Win32 returns false.
        /// </summary>
        public static bool wglDeleteContext(IntPtr oldContext)
        {
            if (oldContext == current)
                wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
            Context c = contexts[oldContext];
            contexts.Remove(oldContext);
            X.glXDestroyContext(X.Display, oldContext);
            if (c.Pbuffer != IntPtr.Zero)
                X.glXDestroyPbuffer(X.Display, c.Pbuffer);
            return true;
        }
    }

    internal static class X
    {
        private static readonly Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
        internal static readonly IntPtr Display = (IntPtr)xplat.GetField("DisplayHandle", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        internal static readonly int Screen = (int)xplat.GetField("ScreenNo", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        internal const int GLX_DOUBLEBUFFER = 5, GLX_RED_SIZE = 8, GLX_GREEN_SIZE = 9, GLX_BLUE_SIZE = 10, GLX_DEPTH_SIZE = 12, GLX_STENCIL_SIZE = 13;
        internal const int GLX_ACCUM_RED_SIZE = 14, GLX_ACCUM_GREEN_SIZE = 15, GLX_ACCUM_BLUE_SIZE = 16, GLX_ACCUM_ALPHA_SIZE = 17;
        internal const int GLX_DRAWABLE_TYPE = 0x8010, GLX_WINDOW_BIT = 1, GLX_PBUFFER_BIT = 4, GLX_RGBA_TYPE = 0x8014;
        internal const int GLX_PBUFFER_HEIGHT = 0x8040, GLX_PBUFFER_WIDTH = 0x8041;
        internal const int GL_PACK_ALIGNMENT = 0x0D05, GL_BGR = 0x80E0, GL_UNSIGNED_BYTE = 0x1401;

        [DllImport("libgdi32.so")] internal static extern IntPtr WindowDC(IntPtr dpy, IntPtr win);
        [DllImport("libgdi32.so")] internal static extern IntPtr DCInfo(IntPtr dc, out int w, out int h, out IntPtr bits);
        [DllImport("libgdi32.so")] internal static extern bool DeleteDC(IntPtr dc);
        [DllImport("libX11.so.6")] internal static extern int XFree(IntPtr data);
        [DllImport("libGL.so.1")] internal static extern IntPtr glXChooseFBConfig(IntPtr dpy, int screen, int[] attribs, out int n);
        [DllImport("libGL.so.1")] internal static extern IntPtr glXCreatePbuffer(IntPtr dpy, IntPtr config, int[] attribs);
        [DllImport("libGL.so.1")] internal static extern void glXDestroyPbuffer(IntPtr dpy, IntPtr pbuffer);
        [DllImport("libGL.so.1")] internal static extern IntPtr glXCreateNewContext(IntPtr dpy, IntPtr config, int renderType, IntPtr share, bool direct);
        [DllImport("libGL.so.1")] internal static extern bool glXMakeCurrent(IntPtr dpy, IntPtr drawable, IntPtr ctx);
        [DllImport("libGL.so.1")] internal static extern void glXDestroyContext(IntPtr dpy, IntPtr ctx);
        [DllImport("libGL.so.1")] internal static extern void glXSwapBuffers(IntPtr dpy, IntPtr drawable);
        [DllImport("libGL.so.1")] internal static extern void glPixelStorei(int pname, int param);
        [DllImport("libGL.so.1")] internal static extern void glReadPixels(int x, int y, int w, int h, int format, int type, IntPtr pixels);
    }
}
