/*
 * Checks that invalid arguments to the barcode reader, the RFID reader and the camera raise
 * ArgumentException. Each device object is only constructed before the bad value is given. Unlike
 * the other test classes, this class is not in the Device collection.
 */
using System;
using System.Drawing;
using Intel.Healthcare.Device;
using Xunit;

namespace Intel.Healthcare.Tests
{
    public class ArgumentTests
    {
        [Fact]
        public void NegativeMinimumLengthIsRejectedWithTheResourceMessage()
        {
            using (BarcodeReader reader = new BarcodeReader())
            {
                // The message is compared with StartsWith because ArgumentException.Message can
                // append the parameter name after the text.
                ArgumentException e = Assert.Throws<ArgumentException>(() => reader.MinimumLength = -1);
                Assert.StartsWith("Must be a positive value.", e.Message);
            }
        }

        [Fact]
        public void BarcodeReaderArgumentsAreCheckedBeforeTheDevice()
        {
            using (BarcodeReader reader = new BarcodeReader())
            {
                Assert.Throws<ArgumentException>(() => reader.MaximumLength = -1);
                // A negative timeout is refused for both the wait and ReserveDevice.
                Assert.Throws<ArgumentException>(() => reader.WaitForBarcode(-1));
                Assert.Throws<ArgumentException>(() => reader.ReserveDevice(-1));
                // A null type list is refused with a message of its own, distinct from the one for
                // negative values.
                ArgumentException e = Assert.Throws<ArgumentException>(() => reader.ScanTypes = null);
                Assert.StartsWith("Value of {0} cannot be null.", e.Message);
            }
        }

        [Fact]
        public void RfidReaderArgumentsAreCheckedBeforeTheDevice()
        {
            using (RfidReader reader = new RfidReader())
            {
                Assert.Throws<ArgumentException>(() => reader.ScanProtocols = null);
                // WriteTagData is checked in its two-argument form with a null tag and null data,
                // and in its three-argument form with a negative offset.
                Assert.Throws<ArgumentException>(() => reader.WriteTagData(null, null));
                Assert.Throws<ArgumentException>(() => reader.WriteTagData(null, new byte[1], -1));
                Assert.Throws<ArgumentException>(() => reader.DataReadStart = -1);
                Assert.Throws<ArgumentException>(() => reader.DataReadLength = -1);
                Assert.Throws<ArgumentException>(() => reader.WaitForTag(-1));
                Assert.Throws<ArgumentException>(() => reader.ReserveDevice(-1));
            }
        }

        [Fact]
        public void CameraArgumentsAreCheckedBeforeTheDevice()
        {
            using (Camera camera = new Camera())
            {
                Assert.Throws<ArgumentException>(() => camera.IlluminationLevel = -1);
                Assert.Throws<ArgumentException>(() => camera.VideoFrameRate = -1);
                // A Size is refused when either side is negative, whether the width or the height.
                Assert.Throws<ArgumentException>(() => camera.VideoSize = new Size(-1, 480));
                Assert.Throws<ArgumentException>(() => camera.ImageSize = new Size(640, -1));
                Assert.Throws<ArgumentException>(() => camera.ReserveDevice(-1));
            }
        }
    }
}
