using System.Runtime.InteropServices;

namespace MaWorld_csver
{
    /// <summary>
    /// C++/CLIで作ったdllを読み込み
    /// </summary>
    public static class CMWCrypt
    {
        /// <summary>
        /// The DLL path is resolved relative to the program's folder. Cdecl must match the
        /// native export, or the stack is corrupted.
        /// </summary>
        [DllImport(@"DLL\mwcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void MWCrypt(byte* bufferPtr, int length, int MWCRC32);

        /// <summary>
        /// Reads BufferSize bytes from bufferPtr, so the pointer must stay pinned for the call.
        /// </summary>
        [DllImport(@"DLL\mwcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int MWCRC32(byte* bufferPtr, int BufferSize);
    }
}
