/*
 * Thin static wrapper over the InTheHand Bluetooth library: reports whether a radio is supported
 * and whether it is powered off, switches the primary radio between connectable and powered off,
 * and lets the user pick a device through the library's selection dialog.
 */
using System.Windows.Forms;
using InTheHand.Net.Bluetooth;
using InTheHand.Windows.Forms;

namespace Common.Classes
{
    /* Обёртка для работы с bluetooth стеком на WM5.0 */

    public static class BluetoothWrapper
    {
        public static bool IsSupported
        {
            get
            {
                return BluetoothRadio.IsSupported;
            }
        }

        public static bool IsPowerOff
        {
            get
            {
                return BluetoothRadio.PrimaryRadio.Mode == RadioMode.PowerOff;
            }
        }

        public static void Connect()
        {
            BluetoothRadio.PrimaryRadio.Mode = RadioMode.Connectable;
        }

        public static void Disconnect()
        {
            BluetoothRadio.PrimaryRadio.Mode = RadioMode.PowerOff;
        }

        public static bool SelectDevice(out string deviceName, out string deviceAddress)
        {
            // Both outputs start empty, so a cancelled dialog or a missing selection returns false
            // with empty strings.
            deviceName = deviceAddress = string.Empty;

            SelectBluetoothDeviceDialog bluetoothDeviceDialog = new SelectBluetoothDeviceDialog();
            if (bluetoothDeviceDialog.ShowDialog() == DialogResult.OK &&
                bluetoothDeviceDialog.SelectedDevice != null)
            {
                deviceName = bluetoothDeviceDialog.SelectedDevice.DeviceName;
                // The address is handed back as the decimal text of its 64-bit integer value.
                deviceAddress = bluetoothDeviceDialog.SelectedDevice.DeviceAddress.ToInt64().ToString();
                return true;
            }
            return false;
        }
    }
}
