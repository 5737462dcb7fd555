namespace Cloned.Kinect.Nui
{
    /// <summary>
    /// Tracked joint specifier
    /// </summary>
    public enum JointID
    {
        /// <summary>
        /// Tracked joint: ator: 0
        /// </summary>
        HipCenter,

        /// <summary>
        /// Tracked joint: ator: 1
        /// </summary>
        Spine,

        /// <summary>
        /// Tracked joint: ator: 2
        /// </summary>
        ShoulderCenters,

        /// <summary>
        /// Tracked joint: ator: 3
        /// </summary>
        Head,

        /// <summary>
        /// Tracked joint: ator: 4
        /// </summary>
        ShoulderLeft,

        /// <summary>
        /// Tracked joint: ator: 5
        /// </summary>
        ElbowLeft,

        /// <summary>
        /// Tracked joint: ator: 6
        /// </summary>
        WristLeft,

        /// <summary>
        /// Tracked joint: ator: 7
        /// </summary>
        HandLeft,

        /// <summary>
        /// Tracked joint: ator: 8
        /// </summary>
        ShoulderRight,

        /// <summary>
        /// Tracked joint: ator: 9
        /// </summary>
        ElbowRight,

        /// <summary>
        /// Tracked joint: ator: 10
        /// </summary>
        WristRight,

        /// <summary>
        /// Tracked joint: ator: 11
        /// </summary>
        HandRight,

        /// <summary>
        /// Tracked joint: ator: 12
        /// </summary>
        HipLeft,

        /// <summary>
        /// Tracked joint: ator: 13
        /// </summary>
        KneeLeft,

        /// <summary>
        /// Tracked joint: ator: 14
        /// </summary>
        AnkleLeft,

        /// <summary>
        /// Tracked joint: ator: 15
        /// </summary>
        FootLeft,

        /// <summary>
        /// Tracked joint: ator: 16
        /// </summary>
        HipRight,

        /// <summary>
        /// Tracked joint: ator: 17
        /// </summary>
        KneeRight,

        /// <summary>
        /// Tracked joint: ator: 18
        /// </summary>
        AnkleRight,

        /// <summary>
        /// Tracked joint: ator: 19
        /// </summary>
        FootRight,

        /// <summary>
        /// Placeholder for counting the total number of enum values
        /// </summary>
        Count
    }
}
