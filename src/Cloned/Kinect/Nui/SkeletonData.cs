namespace Cloned.Kinect.Nui
{
    /// <summary>
    /// One tracked skeleton of a frame.
    /// </summary>
    public class SkeletonData
    {
        /// <summary>
        /// How far the skeleton is tracked.
        /// </summary>
        public SkeletonTrackingState TrackingState;

        /// <summary>
        /// Identifies the tracked person across frames.
        /// </summary>
        public int TrackingID;

        public int EnrollmentIndex;

        /// <summary>
        /// Index of the person in the depth image.
        /// </summary>
        public int UserIndex;

        /// <summary>
        /// Position of the whole skeleton in skeleton space, in metres.
        /// </summary>
        public UnityEngine.Vector4 Position;

        public JointsCollection Joints;
    }
}
