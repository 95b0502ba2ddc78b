using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Intel.Healthcare.Tests
{
    /// <summary>
    /// Writes the scene that the device stand-in reads once per process, and points it there.
    /// Every test that talks to a device is in this collection, so the scene exists first.
    /// </summary>
    public class Scene
    {
        public Scene()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hcstub-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "scene.txt");
            File.WriteAllLines(path, new[]
            {
                "# what lies in front of the devices",
                "barcode 100 ]A0 PATIENT-0042",
                "barcode 1700 -1 MED:ASPIRIN",
                "barcode 300 ]C0 LOT7",
                "tag 1 E0040100AAAA0001 48454C4C4F00FFFF5758",
                "tag 2 04A1B2C3 0102030405060708",
                "tag 3 B0000001 00000000",
                "image first.bmp",
                "image " + Path.Combine(folder, "second.bmp"),
                "image missing.bmp",
            });
            WriteBitmap(Path.Combine(folder, "first.bmp"), 8, 6);
            WriteBitmap(Path.Combine(folder, "second.bmp"), 5, 4);
            Environment.SetEnvironmentVariable("HCSTUB_SCENE", path);
        }

        static void WriteBitmap(string path, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                bitmap.Save(path, ImageFormat.Bmp);
        }
    }

    [CollectionDefinition("Device")]
    public class DeviceCollection : ICollectionFixture<Scene>
    {
    }
}
