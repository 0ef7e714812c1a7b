// Stand-in for the shell's Windows interop assembly (~.util.win32): the message box over Windows
// Forms (without a display: a trace line and the default button), WinInet's public request flag
// values, and the URL security manager's COM interface (there is no COM under Mono, so creating it
// fails as it does on a machine without it).
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace com.sap.nw.nwbc.util.win32
{
    public static class Native
    {
        [Flags]
        public enum InetRequestFlags : uint
        {
            INTERNET_FLAG_PRAGMA_NOCACHE = 0x00000100,
            INTERNET_FLAG_NO_AUTO_REDIRECT = 0x00200000,
            INTERNET_FLAG_KEEP_CONNECTION = 0x00400000,
            INTERNET_FLAG_NO_CACHE_WRITE = 0x04000000,
        }

        /// <summary>
        /// Shows a message box; <paramref name="type"/> holds the Win32 MB_* button bits. Without a
        /// display (Mono on X11 with no DISPLAY) the message goes to the trace and the id of the
        /// default button (MB_DEFBUTTONn) is returned at once, as if the user had accepted it.
        /// </summary>
        public static int MessageBox(IntPtr owner, string text, string caption, uint type)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                trace.Log.Warn("message box (no display) ", caption, ": ", text);
                int[][] buttonIds = { new[] { 1 }, new[] { 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 2 }, new[] { 6, 7 }, new[] { 4, 2 }, new[] { 2, 10, 11 } };
                int[] ids = buttonIds[Math.Min(type & 0xF, 6)];
                return ids[Math.Min((type >> 8) & 0xF, ids.Length - 1)];
            }
            return (int)System.Windows.Forms.MessageBox.Show(text, caption, (MessageBoxButtons)(type & 0x7));
        }
    }

    public static class Guids
    {
        public static readonly Guid CLSID_InternetSecurityManager = new Guid("7b8a2d94-0ac9-11d1-896c-00c04fb6bfc4");
    }

    [ComImport, Guid("79eac9ee-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInternetSecurityManager
    {
        [PreserveSig] int SetSecuritySite(IntPtr site);
        [PreserveSig] int GetSecuritySite(out IntPtr site);
        [PreserveSig] int MapUrlToZone([MarshalAs(UnmanagedType.LPWStr)] string url, out uint zone, uint flags);
    }
}
