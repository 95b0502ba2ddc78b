/*
 * Tests Camera capture, preview, options and error cases within the Device collection. Captured
 * frames come from the scene's images in order, and there are two images in all, so a third
 * capture fails.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Intel.Healthcare.Device;
using Xunit;

namespace Intel.Healthcare.Tests
{
    [Collection("Device")]
    public class CameraTests
    {
        [Fact]
        public void CapturedFramesHoldTheScenesImages()
        {
            using (Camera camera = new Camera())
            {
                // The illumination, frame rate and sizes set here are accepted but do not change
                // the frames: each comes back at its image's own size, 8x6 and then 5x4, not the
                // requested 1280x960.
                camera.IlluminationLevel = 3;
                camera.VideoFrameRate = 15;
                camera.VideoSize = new Size(640, 480);
                camera.ImageSize = new Size(1280, 960);
                camera.CaptureFrame();
                camera.CaptureFrame();
                Frame[] frames = camera.Frames.ToArray();

                // ImageSize agrees with the decoded Image's Size, and the frames keep capture
                // order.
                Assert.Equal(new[] { new Size(8, 6), new Size(5, 4) }, frames.Select(f => f.ImageSize).ToArray());
                Assert.Equal(new[] { new Size(8, 6), new Size(5, 4) }, frames.Select(f => f.Image.Size).ToArray());
                Assert.All(frames, f => Assert.Equal(PixelFormat.Format24bppRgb, f.PixelFormat));
            }
        }

        [Fact]
        public void PreviewStartsAndStops()
        {
            using (Camera camera = new Camera("Stub Camera"))
            {
                camera.StartPreview();
                camera.StopPreview();
                // The second start passes a handle through the IntPtr overload. Each start is
                // paired with StopPreview, because a second start without a stop is refused.
                camera.StartPreview(new IntPtr(0x1234));
                camera.StopPreview();
            }
        }

        [Fact]
        public void OptionsGiveTheirRangesAndTakeAValue()
        {
            using (Camera camera = new Camera())
            {
                CameraOptions options = camera.SupportedOptions;
                // The indexer finds an option by its description, and ToString returns that
                // description.
                CameraOption brightness = options["Brightness"];

                Assert.Equal(new[] { "Brightness", "Contrast", "Zoom" }, options.Select(o => o.Description).ToArray());
                Assert.Equal("Brightness", String.Format("{0}", brightness));
                Assert.Equal(new[] { 0, 255, 128, 1 },
                    new[] { brightness.MinValue, brightness.MaxValue, brightness.DefaultValue, brightness.StepSize });
                // Index 2 is Zoom, which steps by 10 rather than 1.
                Assert.Equal(10, options[2].StepSize);
                camera.SetOptionValue(options["Contrast"], 55);
            }
        }

        [Fact]
        public void OptionValueOutOfRangeIsRejected()
        {
            using (Camera camera = new Camera())
                Assert.Throws<ArgumentException>(() => camera.SetOptionValue(camera.SupportedOptions["Contrast"], 101));
        }

        [Fact]
        public void CaptureWithoutAnImageFails()
        {
            using (Camera camera = new Camera())
            {
                camera.CaptureFrame();
                camera.CaptureFrame();
                // Assert.Throws matches the exact type, so the third capture throws
                // System.Exception itself, not a subclass. The frame list keeps the two earlier
                // captures.
                Assert.Throws<System.Exception>(() => camera.CaptureFrame());
                Assert.Equal(2, camera.Frames.Count);
            }
        }

        [Fact]
        public void PreviewStartedTwiceIsRefused()
        {
            using (Camera camera = new Camera())
            {
                camera.StartPreview();
                Assert.Throws<InvalidOperationException>(() => camera.StartPreview());
            }
        }

        [Fact]
        public void FramesAreNullUntilReservedAndCaptured()
        {
            using (Camera camera = new Camera())
            {
                // Frames stays null both before and after reserving; only a capture fills it.
                Assert.Null(camera.Frames);
                camera.ReserveDevice();
                Assert.Null(camera.Frames);
            }
        }
    }
}
