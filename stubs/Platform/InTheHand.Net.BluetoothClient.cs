// Stands in for the 32feet.NET Bluetooth socket client (InTheHand.Net.Sockets.BluetoothClient,
// InTheHand.Net.BluetoothEndPoint, InTheHand.Net.Bluetooth.BluetoothService) that Printer.Print
// uses to reach a serial-port printer. No Bluetooth stack here: Connect fails as with no radio.
using System;
using System.IO;
using System.Net.Sockets;

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        /// <summary>Serial Port Profile service class id.</summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }
}

namespace InTheHand.Net
{
    public class BluetoothEndPoint
    {
        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Address = address;
            Service = service;
        }

        public BluetoothAddress Address { get; private set; }
        public Guid Service { get; private set; }
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient : IDisposable
    {
        public void Connect(BluetoothEndPoint remoteEP)
        {
            // WSAENETDOWN: there is no radio to connect through.
            throw new SocketException(10050);
        }

        public Stream GetStream()
        {
            throw new InvalidOperationException("Not connected.");
        }

        public void Dispose()
        {
        }
    }
}
