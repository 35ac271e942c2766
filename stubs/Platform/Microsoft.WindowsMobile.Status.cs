// Stands in for Microsoft.WindowsMobile.Status (Windows Mobile state notifications). No device
// state changes here, so Changed is raised only by SystemState.SimulateChange.
using System;
using System.Collections.Generic;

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
        private static readonly List<SystemState> Watchers = new List<SystemState>();
        private readonly SystemProperty _property;

        public event ChangeEventHandler Changed;

        public SystemState(SystemProperty property)
        {
            _property = property;
            lock (Watchers) Watchers.Add(this);
        }

        /// <summary>Test hook: raises Changed (on the caller's thread) on every SystemState that watches the property.</summary>
        public static void SimulateChange(SystemProperty property, object newValue)
        {
            SystemState[] watchers;
            lock (Watchers) watchers = Watchers.FindAll(w => w._property == property).ToArray();
            foreach (var w in watchers)
            {
                if (w.Changed != null)
                    w.Changed(w, new ChangeEventArgs(newValue));
            }
        }
    }
}
