// Stands in for InTheHand.Windows.Forms (32feet.NET device picker). No Bluetooth radio here, so no
// device can be chosen: ShowDialog returns Cancel and SelectedDevice stays null.
using System.Windows.Forms;
using InTheHand.Net.Sockets;

namespace InTheHand.Windows.Forms
{
    public class SelectBluetoothDeviceDialog
    {
        public BluetoothDeviceInfo SelectedDevice { get; private set; }

        public DialogResult ShowDialog()
        {
            return DialogResult.Cancel;
        }
    }
}
