/*
 * Names two numeric value kinds as enum members: integer and decimal.
 */
namespace NorviTor.Controls
{
    public enum NumericValueTypes { Int, Decimal }
}
