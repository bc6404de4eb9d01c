// Host stand-in: the pieces of the Windows Mobile Bluetooth shared source that the reader code
// calls. The end point carries a device address and a service Guid for a Bluetooth socket
// (address family 32); this machine has no such socket, so connecting through it fails.
using System;
using System.Net;
using System.Net.Sockets;

namespace Microsoft.WindowsMobile.SharedSource.Bluetooth
{
    public static class StandardServices
    {
        // Serial port profile (SPP).
        public static readonly Guid SerialPortServiceGuid = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }

    public class BluetoothEndPoint : EndPoint
    {
        private byte[] _address;
        private Guid _service;

        public BluetoothEndPoint(byte[] address, Guid service)
        {
            _address = address;
            _service = service;
        }

        public BluetoothEndPoint(BluetoothDevice device, Guid service)
            : this(device.Address, service)
        {
        }

        public override AddressFamily AddressFamily
        {
            get { return (AddressFamily)32; }
        }
    }
}
