/*
 * Helpers that act on X windows by their numeric ids, passed around as strings. Window, Gone and
 * AssertColour poll through Site.WaitFor, at 150 tries of 200 ms each, so each waits up to 30 s.
 * Close is a direct Xlib call instead of an external tool.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Xunit;

namespace Tests
{
    // Drives windows in Xvfb as a user does: xdotool for keys and clicks, ImageMagick's import for
    // colours, and a WM_DELETE_WINDOW message for closing (there is no window manager).
    static class X
    {
        public static string Run(string tool, string args)
        {
            Process process = Process.Start(new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            return output;
        }

        /// <summary>
        /// The title is anchored at both ends, and "?" is escaped, so "Remove?" matches only that
        /// exact title and not "Remov" or "Remove".
        /// </summary>
        static string Search(string name) { return Run("xdotool", "search --name \"^" + name.Replace("?", "\\?") + "$\""); }

        public static string Window(string name)
        {
            string found = "";
            Site.WaitFor(() => (found = Search(name)) != "");
            Assert.True(found != "", "no window " + name);
            // When several windows match, the first id xdotool lists is used.
            return found.Split('\n')[0];
        }

        public static bool Gone(string name)
        {
            Site.WaitFor(() => Search(name) == "");
            // Searching once more after the wait makes the result reflect the final state, whether
            // the wait timed out or not.
            return Search(name) == "";
        }

        public static void Key(string window, string keys) { Run("xdotool", "key --window " + window + " " + keys); }

        /// <summary>
        /// Button 1 is left and 3 is right; (10,10) is relative to the window's top left.
        /// </summary>
        public static void Click(string window, int button) { Run("xdotool", "mousemove --window " + window + " 10 10 click " + button); }

        // Waits for the window to be painted in the expected colour.
        public static void AssertColour(string expected, string window)
        {
            string colour = "";
            // The sample is the pixel at x 4, y 12, printed as an "srgb(r,g,b)" string.
            Site.WaitFor(() => (colour = Run("import", "-window " + window + " -format %[pixel:p{4,12}] info:")) == expected);
            Assert.Equal(expected, colour);
        }

        [StructLayout(LayoutKind.Sequential, Size = 192)]
        struct XClientMessageEvent
        {
            /// <summary>
            /// The fields follow Xlib's order. IntPtr stands for Xlib's long-sized fields, so
            /// offsets match on 64-bit.
            /// </summary>
            public int type; public IntPtr serial; public int send_event; public IntPtr display; public IntPtr window;
            public IntPtr message_type; public int format; public IntPtr data0, data1, data2, data3, data4;
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

        public static void Close(string window)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            XClientMessageEvent e = new XClientMessageEvent();
            e.type = 33; // ClientMessage
            // The xdotool id is the decimal XID.
            e.window = new IntPtr(long.Parse(window));
            e.message_type = XInternAtom(display, "WM_PROTOCOLS", false);
            // Format 32 makes data0 a long holding the WM_DELETE_WINDOW atom, the same request a
            // window manager sends when a window is closed.
            e.format = 32;
            e.data0 = XInternAtom(display, "WM_DELETE_WINDOW", false);
            // With propagate false and an empty mask, the event goes to the client that created
            // the window.
            XSendEvent(display, e.window, false, IntPtr.Zero, ref e);
            XCloseDisplay(display);
        }
    }
}
