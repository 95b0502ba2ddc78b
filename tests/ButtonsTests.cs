/*
 * Raises each button through STUB_PressButton and checks what the Buttons events give their
 * handlers. Each handler receives a reader or camera that already holds the scan or capture, and
 * it disposes that object. Handlers run before STUB_PressButton returns, because the results they
 * capture are asserted right after the call. Further tests cover a handler removing itself during
 * the event, a click handler that stops firing once removed, and removing a handler from a button
 * that has none.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Intel.Healthcare.Device;
using Xunit;

namespace Intel.Healthcare.Tests
{
    [Collection("Device")]
    public class ButtonsTests
    {
        /// <summary>The stand-in's own call: presses a button where a person would.</summary>
        [DllImport("IntelHealthcareSDK.dll")]
        static extern int STUB_PressButton(int buttonType);

        /// <summary>
        /// These are the button numbers passed to STUB_PressButton.
        /// </summary>
        const int BarcodeButton = 1, RfidButton = 2, PictureButton = 3, MedAppAButton = 4;

        [Fact]
        public void BarcodeButtonHandsTheHandlerAReaderWithTheScannedBarcodes()
        {
            string[] values = null;
            EventHandler<BarcodeEventArgs> handler = (sender, e) =>
            {
                using (BarcodeReader reader = e.BarcodeReader)
                    values = reader.Barcodes.Select(b => b.Value).ToArray();
            };
            Buttons buttons = new Buttons(IntPtr.Zero);
            buttons.BarcodesScanned += handler;
            // The press is expected to return 0 when it is handled.
            Assert.Equal(0, STUB_PressButton(BarcodeButton));
            buttons.BarcodesScanned -= handler;

            // The handler sees three values, LOT7 among them, whereas the two-type scan in
            // BarcodeReaderTests returns two.
            Assert.Equal(new[] { "PATIENT-0042", "MED:ASPIRIN", "LOT7" }, values);
        }

        [Fact]
        public void RfidButtonHandsTheHandlerAReaderWithTheScannedTags()
        {
            string[] ids = null;
            EventHandler<RfidEventArgs> handler = (sender, e) =>
            {
                using (RfidReader reader = e.RfidReader)
                    ids = reader.RfidTags.Select(t => t.Id).ToArray();
            };
            Buttons buttons = new Buttons(IntPtr.Zero);
            buttons.RfidTagsScanned += handler;
            STUB_PressButton(RfidButton);
            buttons.RfidTagsScanned -= handler;

            Assert.Equal(new[] { "E0040100AAAA0001", "04A1B2C3", "B0000001" }, ids);
        }

        [Fact]
        public void PictureButtonHandsTheHandlerACameraWithTheCapturedFrame()
        {
            Size[] sizes = null;
            EventHandler<CameraEventArgs> handler = (sender, e) =>
            {
                using (Camera camera = e.Camera)
                    sizes = camera.Frames.Select(f => f.Image.Size).ToArray();
            };
            Buttons buttons = new Buttons(IntPtr.Zero);
            buttons.FramesCaptured += handler;
            STUB_PressButton(PictureButton);
            buttons.FramesCaptured -= handler;

            // A press yields one frame, at the size of the scene's first image.
            Assert.Equal(new[] { new Size(8, 6) }, sizes);
        }

        [Fact]
        public void HandlerMayRemoveItselfWhileTheButtonFires()
        {
            int calls = 0;
            Buttons buttons = new Buttons(IntPtr.Zero);
            // handler is declared as null first so the lambda can refer to itself when it
            // unsubscribes.
            EventHandler<BarcodeEventArgs> handler = null;
            handler = (sender, e) =>
            {
                // The handler disposes the reader directly, as the other handlers do through
                // using.
                e.BarcodeReader.Dispose();
                calls++;
                buttons.BarcodesScanned -= handler;
            };
            buttons.BarcodesScanned += handler;

            // Unsubscribing during the event must not break it: the press still returns 0 and the
            // handler ran exactly once.
            Assert.Equal(0, STUB_PressButton(BarcodeButton));
            Assert.Equal(1, calls);
        }

        [Fact]
        public void ClickHandlerFiresUntilItIsRemoved()
        {
            int clicks = 0;
            EventHandler<EventArgs> handler = (sender, e) => clicks++;
            Buttons buttons = new Buttons(IntPtr.Zero);
            buttons.MedAppButtonAClick += handler;
            STUB_PressButton(MedAppAButton);
            buttons.MedAppButtonAClick -= handler;
            // The second press has no handler, so clicks stays at 1.
            STUB_PressButton(MedAppAButton);

            Assert.Equal(1, clicks);
        }

        [Fact]
        public void RemovingAHandlerOfAnUnregisteredButtonIsInvalid()
        {
            Buttons buttons = new Buttons(IntPtr.Zero);
            // Removing a handler from a button that never had one throws
            // InvalidOperationException, whereas a plain .NET event ignores such a removal.
            Assert.Throws<InvalidOperationException>(() => buttons.AlertButtonClick -= (sender, e) => { });
        }
    }
}
