using System;

namespace Common.Classes
{
    /// <summary>
    /// The totals text a controller computed for its view's info label or caption.
    /// </summary>
    public class TotalsCalculatedEventArgs : EventArgs
    {
        public string CalcResult { get; set; }
    }
}
