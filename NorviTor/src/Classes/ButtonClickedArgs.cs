using System;

namespace NorviTor.Classes
{
    /// <summary>
    /// The character of the on-screen keyboard key that was pressed.
    /// </summary>
    public class ButtonClickedArgs : EventArgs
    {
        public char Letter { get; set; }
    }
}
