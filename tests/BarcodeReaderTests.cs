/*
 * Exercises BarcodeReader against the scene's barcodes: type filters, length limits, timeouts and
 * reservation conflicts. Each scanning test sets up the reader, then calls StartScan and
 * WaitForBarcode and reads Barcodes in that order. The Device collection keeps these classes from
 * running in parallel, since their readers compete for the same device.
 */
using System;
using System.Linq;
using Intel.Healthcare.Device;
using Intel.Healthcare.Exception;
using Xunit;

namespace Intel.Healthcare.Tests
{
    [Collection("Device")]
    public class BarcodeReaderTests
    {
        /// <summary>
        /// Builds a BarcodeTypes list in argument order; called with no arguments, it returns an
        /// empty list.
        /// </summary>
        static BarcodeTypes Types(params BarcodeType[] types)
        {
            BarcodeTypes list = new BarcodeTypes();
            foreach (BarcodeType type in types)
                list.Add(type);
            return list;
        }

        [Fact]
        public void ScanReadsTheBarcodesInFrontOfTheReader()
        {
            using (BarcodeReader reader = new BarcodeReader())
            {
                reader.ScanTypes = Types(BarcodeType.Code39, BarcodeType.QRCode);
                reader.StartScan();
                reader.WaitForBarcode(1000);
                // The barcodes are copied to an array before StopScan, so the assertions use the
                // values read while the scan ran.
                Barcode[] barcodes = reader.Barcodes.ToArray();
                reader.StopScan();

                Assert.Equal(2, barcodes.Length);
                Assert.Equal("PATIENT-0042", barcodes[0].Value);
                Assert.Equal(BarcodeType.Code39, barcodes[0].Type);
                // The Code39 barcode carries an AIM symbology identifier. The QR code below has an
                // empty one but still has a modifier.
                Assert.Equal("]A0", barcodes[0].AIMSI);
                Assert.Equal("0", barcodes[0].Modifier);
                Assert.Equal("MED:ASPIRIN", barcodes[1].Value);
                Assert.Equal(BarcodeType.QRCode, barcodes[1].Type);
                Assert.Equal("", barcodes[1].AIMSI);
                Assert.Equal("1", barcodes[1].Modifier);
            }
        }

        [Fact]
        public void SupportedTypesListsWhatTheReaderDecodes()
        {
            using (BarcodeReader reader = new BarcodeReader("Stub Barcode Reader"))
            {
                Assert.Equal(new[] { BarcodeType.Code39, BarcodeType.Code128, BarcodeType.EAN_UPC,
                    BarcodeType.PDF417, BarcodeType.QRCode, BarcodeType.DataMatrix },
                    reader.SupportedTypes.ToArray());
            }
        }

        [Fact]
        public void LengthLimitsFilterWhetherSetBeforeOrAfterReserve()
        {
            using (BarcodeReader reader = new BarcodeReader())
            {
                // With a minimum of 5 and a maximum of 11, only values of 5 to 11 characters pass.
                // MED:ASPIRIN has 11 and is kept, PATIENT-0042 has 12 and is dropped, and a
                // four-character value such as LOT7 would fall below 5. The minimum is set before
                // ScanTypes and the maximum after it, so both orders are covered.
                reader.MinimumLength = 5;
                reader.ScanTypes = Types(BarcodeType.Code39, BarcodeType.QRCode, BarcodeType.Code128);
                reader.MaximumLength = 11;
                reader.StartScan();
                reader.WaitForBarcode(1000);

                Assert.Equal(new[] { "MED:ASPIRIN" }, reader.Barcodes.Select(b => b.Value).ToArray());
            }
        }

        [Fact]
        public void WaitNeedsAScanAndTimesOutWhenNothingIsDecodable()
        {
            using (BarcodeReader reader = new BarcodeReader())
            {
                reader.ScanTypes = Types(BarcodeType.PDF417);
                // Waiting before StartScan throws InvalidOperationException. Once the scan is
                // running, having no PDF417 in view gives a TimeoutException after 50 ms, and
                // Barcodes stays null rather than empty.
                Assert.Throws<InvalidOperationException>(() => reader.WaitForBarcode(10));
                reader.StartScan();
                Assert.Throws<TimeoutException>(() => reader.WaitForBarcode(50));
                Assert.Null(reader.Barcodes);
            }
        }

        [Fact]
        public void ReservationErrorsReachTheCaller()
        {
            // An unknown device name fails only at ReserveDevice, not in the constructor.
            using (BarcodeReader unknown = new BarcodeReader("No Such Reader"))
                Assert.Throws<DeviceNotFoundException>(() => unknown.ReserveDevice());

            using (BarcodeReader first = new BarcodeReader())
            using (BarcodeReader second = new BarcodeReader())
            {
                first.ReserveDevice();
                // While first holds the device, second waits 100 ms and times out. After first
                // releases it, the same call succeeds.
                Assert.Throws<TimeoutException>(() => second.ReserveDevice(100));
                first.ReleaseDevice();
                second.ReserveDevice(100);
            }
        }

        [Fact]
        public void UnsupportedScanTypeIsRejectedByTheDevice()
        {
            // Telepen is not among the types SupportedTypes lists above, so setting it is refused.
            using (BarcodeReader reader = new BarcodeReader())
                Assert.Throws<ArgumentException>(() => reader.ScanTypes = Types(BarcodeType.Telepen));
        }
    }
}
