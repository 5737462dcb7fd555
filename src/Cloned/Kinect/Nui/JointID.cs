namespace Cloned.Kinect.Nui
{
    /// <summary>
    /// Tracked joint specifier
    /// </summary>
    public enum JointID
    {
        /// <summary>
        /// Tracked joint 0
        /// </summary>
        HipCenter,

        /// <summary>
        /// Tracked joint 1
        /// </summary>
        Spine,

        /// <summary>
        /// Tracked joint 2
        /// </summary>
        ShoulderCenters,

        /// <summary>
        /// Tracked joint 3
        /// </summary>
        Head,

        /// <summary>
        /// Tracked joint 4
        /// </summary>
        ShoulderLeft,

        /// <summary>
        /// Tracked joint 5
        /// </summary>
        ElbowLeft,

        /// <summary>
        /// Tracked joint 6
        /// </summary>
        WristLeft,

        /// <summary>
        /// Tracked joint 7
        /// </summary>
        HandLeft,

        /// <summary>
        /// Tracked joint 8
        /// </summary>
        ShoulderRight,

        /// <summary>
        /// Tracked joint 9
        /// </summary>
        ElbowRight,

        /// <summary>
        /// Tracked joint 10
        /// </summary>
        WristRight,

        /// <summary>
        /// Tracked joint 11
        /// </summary>
        HandRight,

        /// <summary>
        /// Tracked joint 12
        /// </summary>
        HipLeft,

        /// <summary>
        /// Tracked joint 13
        /// </summary>
        KneeLeft,

        /// <summary>
        /// Tracked joint 14
        /// </summary>
        AnkleLeft,

        /// <summary>
        /// Tracked joint 15
        /// </summary>
        FootLeft,

        /// <summary>
        /// Tracked joint 16
        /// </summary>
        HipRight,

        /// <summary>
        /// Tracked joint 17
        /// </summary>
        KneeRight,

        /// <summary>
        /// Tracked joint 18
        /// </summary>
        AnkleRight,

        /// <summary>
        /// Tracked joint 19
        /// </summary>
        FootRight,

        /// <summary>
        /// Placeholder for counting the total number of enum values
        /// </summary>
        Count
    }
}
