namespace Cloned.Kinect.Nui
{
    /// <summary>
    /// Bitmask that specifies if skeleton data currently being produced by the sensor is clipped
    /// on any frame edge, indicating that poor coverage might be producing low quality skeleton
    /// positional data.
    /// </summary>
    public enum SkeletonQuality
    {
        /// <summary>
        /// Right side of the skeleton is clipped.
        /// </summary>
        ClippedRight = 0x1,

        /// <summary>
        /// Left side of the skeleton is clipped.
        /// </summary>
        ClippedLeft = 0x2,

        /// <summary>
        /// Top of the skeleton is clipped.
        /// </summary>
        ClippedTop = 0x4,

        /// <summary>
        /// Bottom of the skeleton is clipped.
        /// </summary>
        ClippedBottom = 0x8
    }
}
