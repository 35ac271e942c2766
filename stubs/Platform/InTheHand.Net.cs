// Stands in for InTheHand.Net and InTheHand.Net.Sockets (32feet.NET Bluetooth library): the device
// address and device record the selection dialog hands back. No Bluetooth stack here.
namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        private readonly long _address;

        public BluetoothAddress(long address)
        {
            _address = address;
        }

        public long ToInt64()
        {
            return _address;
        }
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(InTheHand.Net.BluetoothAddress address)
        {
            DeviceAddress = address;
        }

        public InTheHand.Net.BluetoothAddress DeviceAddress { get; private set; }
        public string DeviceName { get; set; }
    }
}
