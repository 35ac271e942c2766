/*
 * Overlays an int with two shorts; on little-endian hardware, Number 0x00020001 reads as Low 1,
 * High 2.
 */
using System.Runtime.InteropServices;
namespace Common.Classes
{
    [StructLayout(LayoutKind.Explicit)]
    public struct IntParts
    {
        [FieldOffset(0)]
        public int Number;
        [FieldOffset(0)]
        public short Low;
        [FieldOffset(2)]
        public short High;
    }
}
