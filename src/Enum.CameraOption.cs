namespace Intel.Healthcare
{
  /// <summary>
  /// Camera options that can be configured all cameras
  /// </summary>
  internal enum CameraOptionEnum {
      /// <summary>
      /// Members after Unknown are numbered 1 upward in order, so inserting one shifts every later
      /// value.
      /// </summary>
      Unknown = 0,
      Brightness,
      Contrast,
      Hue,
      Saturation,
      Sharpness,
      Gamma,
      ColorEnable,
      WhiteBalance,
      BacklightCompensation,
      Pan,
      Tilt,
      Roll,
      Zoom,
      Exposure,
      Focus,
      Iris,
      /// <summary>
      /// Last is an alias of Iris and marks the upper bound for range checks.
      /// </summary>
      Last = Iris
  };
}
