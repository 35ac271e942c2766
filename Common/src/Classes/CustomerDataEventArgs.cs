using System;
using Common.DB;

namespace Common.Classes
{
    /// <summary>
    /// The customer a controller has loaded or picked for the document being edited.
    /// </summary>
    public class CustomerDataEventArgs : EventArgs
    {
        public CustomerDto Customer { get; set; }
    }
}
