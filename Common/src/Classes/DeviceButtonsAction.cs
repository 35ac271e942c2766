/*
 * Int-backed enum of seven device button actions, numbered from zero in declaration order.
 */
namespace Common.Classes
{
    public enum DeviceButtonsAction : int
    {
        ScrollUp = 0,
        ScrollDown = 1,
        OpenFilter = 2,
        OpenContextMenu = 3,
        OpenWindowsMenu = 4,
        NextWindow = 5,
        PrevWindow = 6,
    }
}
