namespace Cloned.Kinect.Nui
{
    /// <summary>
    /// One joint of a skeleton frame.
    /// </summary>
    public struct Joint
    {
        /// <summary>
        /// Which joint this is.
        /// </summary>
        public JointID ID;

        /// <summary>
        /// Position in skeleton space, in metres; W is 1.
        /// </summary>
        public UnityEngine.Vector4 Position;

        /// <summary>
        /// Whether the position is tracked, inferred or unknown.
        /// </summary>
        public JointTrackingState TrackingState;
    }
}
