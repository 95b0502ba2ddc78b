/*
 * Drives each device class end to end and prints what it returns. Every job goes through Run, so
 * an exception from one device is printed and the next job still runs. The barcode and RFID jobs
 * follow the same order: start a scan, wait up to 1000 ms, read the results, then stop. The RFID
 * job also writes two bytes to the first tag and scans again to show the change. The button job
 * raises the barcode event by a native call and prints what its handler receives.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Intel.Healthcare;
using Intel.Healthcare.Device;

namespace Intel.Healthcare.Example
{
    /// <summary>
    /// Uses each device as a caller would, against the device stand-in and the scene that
    /// HCSTUB_SCENE names. A device call that fails prints its message, and the program goes on.
    /// </summary>
    class Program
    {
        /// <summary>The stand-in's own call: presses a button where a person would.</summary>
        [DllImport("IntelHealthcareSDK.dll")]
        static extern int STUB_PressButton(int buttonType);

        static void Main()
        {
            Run("Barcode reader", ScanBarcodes);
            Run("RFID reader", ReadAndWriteTags);
            Run("Camera", CaptureFrame);
            Run("Barcode button", PressBarcodeButton);
        }

        static void Run(string device, Action job)
        {
            Console.WriteLine(device);
            // Inside this namespace, the bare name Exception resolves to the Exception namespace
            // that sits beside Example, so the catch names System.Exception in full. Catching
            // every exception type is what lets the remaining jobs run after one fails.
            try
            {
                job();
            }
            catch (System.Exception e)
            {
                Console.WriteLine("  failed: " + e.Message);
            }
        }

        static void ScanBarcodes()
        {
            using (BarcodeReader reader = new BarcodeReader())
            {
                // Scanning for every type the reader lists means no barcode in view is filtered
                // out by type.
                reader.ScanTypes = reader.SupportedTypes;
                reader.StartScan();
                // If nothing is decoded within 1000 ms the wait throws, the job ends in Run's
                // catch, and StopScan is skipped.
                reader.WaitForBarcode(1000);
                Print(reader.Barcodes);
                reader.StopScan();
            }
        }

        static void Print(Barcodes barcodes)
        {
            foreach (Barcode barcode in barcodes)
                Console.WriteLine("  {0}  type {1}  AIM SI '{2}'  modifier '{3}'",
                    barcode.Value, barcode.Type, barcode.AIMSI, barcode.Modifier);
        }

        static void ReadAndWriteTags()
        {
            using (RfidReader reader = new RfidReader())
            {
                RfidTags tags = Scan(reader);
                foreach (RfidTag tag in tags)
                    Print(tag);

                // tags[0] is whichever tag the scan listed first. The last argument is the byte
                // offset, so bytes 1 and 2 of its data are overwritten.
                reader.WriteTagData(tags[0], new byte[] { 0xCA, 0xFE }, 1);
                Console.WriteLine("  wrote CA FE at byte 1 of " + tags[0].Id);
                // The tag is found again by Id in a second scan, so the printed data comes from a
                // new read. First throws if that scan no longer lists it, and Run prints the
                // message.
                Print(Scan(reader).First(tag => tag.Id == tags[0].Id));
            }
        }

        /// <summary>
        /// Starts a scan, waits up to 1000 ms for a tag, stops, then returns the reader's tag list.
        /// ReadAndWriteTags calls it once before the write and once after.
        /// </summary>
        static RfidTags Scan(RfidReader reader)
        {
            reader.StartScan();
            reader.WaitForTag(1000);
            reader.StopScan();
            return reader.RfidTags;
        }

        static void Print(RfidTag tag)
        {
            // BitConverter.ToString prints bytes as dash-separated hex pairs; for example, bytes 1
            // and 2 become 01-02.
            Console.WriteLine("  {0}  {1}  {2}", tag.Id, tag.Protocol, BitConverter.ToString(tag.Data));
        }

        static void CaptureFrame()
        {
            using (Camera camera = new Camera())
            {
                camera.CaptureFrame();
                Frame frame = camera.Frames[0];
                // The file name is fixed within the temp folder, so each run overwrites the
                // previous image.
                string path = Path.Combine(Path.GetTempPath(), "hcstub-frame.png");
                frame.Image.Save(path, ImageFormat.Png);
                Console.WriteLine("  frame {0}x{1}  {2}  saved as {3}",
                    frame.ImageSize.Width, frame.ImageSize.Height, frame.PixelFormat, path);

                // Only reports each option's range and step; no option value is changed here.
                foreach (CameraOption option in camera.SupportedOptions)
                    Console.WriteLine("  option {0}: {1} to {2}, default {3}, step {4}", option.Description,
                        option.MinValue, option.MaxValue, option.DefaultValue, option.StepSize);
            }
        }

        static void PressBarcodeButton()
        {
            // The handler owns the reader it receives and disposes it once the barcodes are
            // printed.
            EventHandler<BarcodeEventArgs> handler = (sender, e) =>
            {
                using (BarcodeReader reader = e.BarcodeReader)
                    Print(reader.Barcodes);
            };
            // Button 1 is the barcode button, the same number ButtonsTests calls BarcodeButton.
            Buttons buttons = new Buttons(IntPtr.Zero);
            buttons.BarcodesScanned += handler;
            Console.WriteLine("  pressing the barcode button");
            STUB_PressButton(1);
            // Removing the handler afterwards keeps later presses from reaching it.
            buttons.BarcodesScanned -= handler;
        }
    }
}
