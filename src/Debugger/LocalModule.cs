/*
 * Implements the module over a native library: the constructor loads it with an ANSI copy of the
 * directory and that copy's byte length, Debug passes each request through it, and Dispose unloads
 * it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Hosui.Debugger
{
    internal class LocalModule : AbstractModule
    {
        public LocalModule(string directory)
        {
            IntPtr dir = Marshal.StringToHGlobalAnsi(directory);
            // The byte count uses the system ANSI code page, the same encoding StringToHGlobalAnsi
            // writes.
            load(dir, Encoding.Default.GetByteCount(directory));
        }

        public override void Dispose()
        {
            unload();
        }

        public override string Debug(string request)
        {
            IntPtr hRequest = Marshal.StringToHGlobalAnsi(request);
            int length = Encoding.Default.GetByteCount(request);
            // It goes in as the request byte length and is then read back as the response
            // length.
            IntPtr hResult = debug(hRequest, ref length);

            // A null pointer from the library becomes an empty response.
            if (hResult == IntPtr.Zero)
                return string.Empty;

            string result = Marshal.PtrToStringAnsi(hResult, length);
            Marshal.FreeHGlobal(hResult);

            return result;
        }

        [DllImport("Hosui.Kawari.dll")]
        private static extern bool load(IntPtr h, Int32 len);

        [DllImport("Hosui.Kawari.dll")]
        private static extern bool unload();

        [DllImport("Hosui.Kawari.dll")]
        private static extern IntPtr debug(IntPtr h, ref Int32 len);
    }
}
