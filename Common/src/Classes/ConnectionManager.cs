using System.Runtime.InteropServices;

namespace Common.Classes
{
    /// <summary>
    /// Native structures of the connection manager; only the GUID is used (RASManager).
    /// </summary>
    public static class ConnectionManager
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct GUID
        {
            public uint Data1;
            public ushort Data2;
            public ushort Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data4;
        }
    }
}
