namespace Cloned.Kinect.Nui
{
    /// <summary>
    /// Values specifying if the sensor has made a determination as to whether a skeleton joint is
    /// detected.
    /// </summary>
    public enum JointTrackingState
    {
        /// <summary>
        /// The joint is not tracked or its position cannot be calculated.
        /// </summary>
        NotTracked,

        /// <summary>
        /// The joint’s position is being inferred, but its actual position might not be detected
        /// due to occlusion or lack of data.
        /// </summary>
        Inferred,

        /// <summary>
        /// The joint is actively tracked.
        /// </summary>
        Tracked
    }
}
