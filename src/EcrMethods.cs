/*
 * Declares the native entry points in the library named below. Init uses stdcall, while sale and
 * echo use cdecl; sale and echo take pointers to marshaled structs and return success as a bool.
 */
using System.Runtime.InteropServices;

namespace Galleza.Ecr.Bridge
{
    internal static class EcrMethods
    {
        const string DllName = "melecr.dll";


        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "init10")]
        public static extern void _InitPos(ref string host, nint port, nint logLevel);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "sale")]
        public static extern bool _Sale(nint saleRequest, nint saleResponse);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "echo")]
        public static extern bool _Echo(nint echoRequest, nint echoResponse);
    }
}
