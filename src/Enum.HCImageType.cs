namespace Intel.Healthcare
{
  /// <summary>
  /// Types of image data that are supported by the Health Call
  /// device architecture
  /// </summary>
  public enum HCImageType
  {
    /// <summary>
    /// Unknown image type
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Invalid image type
    /// </summary>
    IT_Invalid = -1,

    /// <summary>
    /// Windows bitmap map format (BITMAPINFOHEADER and RGBQUAD/RGBTRIPLE)
    /// so that it can be used without knowing what type of camera was used
    /// </summary>
    IT_WindowsBitmap = 1,

    /// <summary>
    /// Proprietary image data from the camera, size and heigh are not reliable
    /// from proprietary images.
    /// </summary>
    IT_Proprietary = 2
  }
}
