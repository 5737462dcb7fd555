using System.Collections;
using System.Collections.Generic;

namespace Cloned.Kinect.Nui
{
    /// <summary>
    /// The joints of one skeleton frame, indexed by joint ID. Enumerating gives only the joints
    /// that were set, in ID order.
    /// </summary>
    public class JointsCollection : IEnumerable<Joint>
    {
        Joint[] joints = new Joint[(int)JointID.Count];
        bool[] present = new bool[(int)JointID.Count];

        /// <summary>
        /// The joint with this ID; a joint never set reads as the default joint.
        /// </summary>
        public Joint this[JointID id]
        {
            get { return joints[(int)id]; }
            set { joints[(int)id] = value; present[(int)id] = true; }
        }

        public IEnumerator<Joint> GetEnumerator()
        {
            for (int i = 0; i < joints.Length; i++)
                if (present[i])
                    yield return joints[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
