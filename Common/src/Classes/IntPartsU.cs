/*
 * Unsigned twin of IntParts: Low overlays bytes 0–1 of Number, High bytes 2–3.
 */
using System.Runtime.InteropServices;
namespace Common.Classes
{
    [StructLayout(LayoutKind.Explicit)]
    public struct IntPartsU
    {
        [FieldOffset(0)]
        public uint Number;
        [FieldOffset(0)]
        public ushort Low;
        [FieldOffset(2)]
        public ushort High;
    }
}
