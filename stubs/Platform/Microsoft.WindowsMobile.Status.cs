// Stands in for Microsoft.WindowsMobile.Status (Windows Mobile state notifications). No device
// state changes here, so Changed is raised only by SimulateChange, on the SystemState a test names.
using System;

namespace Microsoft.WindowsMobile.Status
{
    public enum SystemProperty
    {
        PowerSource
    }

    public class ChangeEventArgs : EventArgs
    {
        public ChangeEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public class SystemState
    {
        public event ChangeEventHandler Changed;

        public SystemState(SystemProperty property)
        {
        }

        /// <summary>Test hook: raises Changed on this SystemState, on the caller's thread.</summary>
        public void SimulateChange(object newValue)
        {
            if (Changed != null)
                Changed(this, new ChangeEventArgs(newValue));
        }
    }
}
