/*
 * Lists the virtual keyboard layouts: full and two numeric variants.
 */
namespace NorviTor.Classes
{
    public enum VirtualKeyboardType
    {
        Full,
        UNumeric,        
        UNumericVertical,
    }
}
