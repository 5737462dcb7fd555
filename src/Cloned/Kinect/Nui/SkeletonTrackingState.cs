namespace Cloned.Kinect.Nui
{
    /// <summary>
    /// Values specifying how skeleton tracking is being performed on a particular skeleton.
    /// </summary>
    public enum SkeletonTrackingState
    {
        /// <summary>
        /// SkeletonInfo position data is not present.
        /// </summary>
        NotTracked = 0,

        /// <summary>
        /// Only<see cref="SkeletonData.Position"/> is valid.
        /// </summary>
        PositionOnly = 1,

        /// <summary>
        /// Joint positions are calculated and accurate.
        /// </summary>
        Tracked = 2
    }
}
