/*
 * Checks two Reader paths that need no live reader: which device class setCurrentDevice builds for
 * a Microsoft-stack Bluetooth entry, and what parseDiagnostic writes into the ReaderStatus joined
 * by setReaderStatus.
 */
using solrilin.minicooper.reader;
using solrilin.minicooper.readerwm;
using Xunit;

namespace MobileTrakLite.Tests
{
    public class ReaderTests
    {
        [Fact]
        public void AMicrosoftStackReaderWithAnAddressIsReachedOverBluetooth()
        {
            Reader reader = new Reader("M");
            reader.setReaderStatus(new ReaderStatus());
            reader.setCurrentDevice(new ReaderInfo(DeviceType.bluetooth, StackType.Microsoft, "Mini", new byte[] { 1, 2, 3, 4, 5, 6 }, "COM5"));
            // With an address the entry becomes a BluetoothReader, and isSameReader matches an
            // equal entry that was built separately.
            Assert.IsType<BluetoothReader>(reader.CurrentDevice);
            Assert.True(reader.isSameReader(new ReaderInfo(DeviceType.bluetooth, StackType.Microsoft, "Mini", new byte[] { 1, 2, 3, 4, 5, 6 }, "COM5")));
            // This machine has no Bluetooth socket.
            Assert.Equal(-2, reader.connect());

            // The same entry with a null address yields a SerialReader instead.
            reader.setCurrentDevice(new ReaderInfo(DeviceType.bluetooth, StackType.Microsoft, "Mini", null, "COM5"));
            Assert.IsType<SerialReader>(reader.CurrentDevice);
        }

        [Fact]
        public void TheFourValueDiagnosticReplyGivesTheTagUsePercent()
        {
            Reader reader = new Reader("M");
            ReaderStatus status = new ReaderStatus();
            reader.setReaderStatus(status);
            // parseDiagnostic returns 1 for this reply, and the test expects 120 in EventsA and 75
            // in TagUse.
            Assert.Equal(1, reader.parseDiagnostic("DD,40,120,3,4"));
            Assert.Equal(120, status.EventsA);
            Assert.Equal(75, status.TagUse);
        }
    }
}
