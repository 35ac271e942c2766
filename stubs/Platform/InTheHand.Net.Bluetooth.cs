// Stands in for InTheHand.Net.Bluetooth (32feet.NET Bluetooth radio). This machine has no
// Bluetooth radio: IsSupported is false and PrimaryRadio is null.
namespace InTheHand.Net.Bluetooth
{
    public enum RadioMode
    {
        PowerOff,
        Connectable,
        Discoverable
    }

    public class BluetoothRadio
    {
        private BluetoothRadio()
        {
        }

        public static bool IsSupported
        {
            get { return PrimaryRadio != null; }
        }

        public static BluetoothRadio PrimaryRadio
        {
            get { return null; }
        }

        public RadioMode Mode { get; set; }
    }
}
