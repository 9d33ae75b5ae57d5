// Part of the stand-in for Microsoft.Xna.Framework.GamerServices.AvatarRenderer: the 71-bone
// avatar skeleton that the renderer's BindPose and ParentBones describe. The bones are this
// stand-in's own layout of a person about 1.8 units tall, standing on the origin and facing +Z
// with the arms down; every parent comes before its children, and bone 36 is the right hand.
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class AvatarSkeleton
    {
        public const int BoneCount = 71;
        public const int NoParent = -1;

        // Each bone's parent, and its offset from the parent in the bind pose.
        static readonly int[] m_Parents = new int[BoneCount];
        static readonly Vector3[] m_Offsets = new Vector3[BoneCount];

        static readonly ReadOnlyCollection<Matrix> m_BindPose;
        static readonly ReadOnlyCollection<int> m_ParentBones;

        static AvatarSkeleton()
        {
            Set(0, NoParent, 0, 0, 0);          // root, between the feet
            Set(1, 0, 0, 0.95f, 0);             // pelvis
            Set(2, 1, 0, 0.12f, 0);             // lower back
            Set(3, 1, 0.1f, -0.05f, 0);         // left hip
            Set(4, 1, -0.1f, -0.05f, 0);        // right hip
            Set(5, 2, 0, 0.2f, 0);              // upper back
            Set(6, 3, 0, -0.43f, 0.02f);        // left knee
            Set(7, 4, 0, -0.43f, 0.02f);        // right knee
            Set(8, 5, 0, 0.25f, 0);             // neck
            Set(9, 5, 0.05f, 0.2f, 0);          // left collarbone
            Set(10, 5, -0.05f, 0.2f, 0);        // right collarbone
            Set(11, 6, 0, -0.42f, -0.02f);      // left ankle
            Set(12, 7, 0, -0.42f, -0.02f);      // right ankle
            Set(13, 8, 0, 0.1f, 0);             // head
            Set(14, 9, 0.13f, 0, 0);            // left shoulder
            Set(15, 10, -0.13f, 0, 0);          // right shoulder
            Set(16, 11, 0, -0.05f, 0.12f);      // left toes
            Set(17, 12, 0, -0.05f, 0.12f);      // right toes
            Set(18, 14, 0.03f, -0.27f, 0);      // left elbow
            Set(19, 15, -0.03f, -0.27f, 0);     // right elbow
            Set(20, 18, 0.01f, -0.24f, 0.02f);  // left wrist
            Set(21, 19, -0.01f, -0.24f, 0.02f); // right wrist
            Set(22, 13, 0, 0.02f, 0.06f);       // jaw
            Set(23, 13, 0.035f, 0.1f, 0.08f);   // left eye
            Set(24, 13, -0.035f, 0.1f, 0.08f);  // right eye
            Set(25, 13, 0.035f, 0.14f, 0.09f);  // left eyebrow
            Set(26, 13, -0.035f, 0.14f, 0.09f); // right eyebrow
            Set(27, 23, 0, 0.01f, 0.01f);       // left eyelid
            Set(28, 24, 0, 0.01f, 0.01f);       // right eyelid
            Set(29, 22, 0.025f, 0, 0.03f);      // left mouth corner
            Set(30, 22, -0.025f, 0, 0.03f);     // right mouth corner
            Set(31, 22, 0, 0, 0.02f);           // tongue
            Set(32, 11, 0, -0.06f, -0.04f);     // left heel
            Set(33, 12, 0, -0.06f, -0.04f);     // right heel
            Set(34, 18, 0.005f, -0.12f, 0.01f); // left forearm twist
            Set(35, 20, 0, -0.04f, 0);          // left hand
            Set(36, 21, 0, -0.04f, 0);          // right hand
            SetFingers(37, 35, 1);              // left fingers, 37-51
            SetFingers(52, 36, -1);             // right fingers, 52-66
            Set(67, 35, 0, -0.06f, 0.03f);      // left hand's held-prop point
            Set(68, 36, 0, -0.06f, 0.03f);      // right hand's held-prop point
            Set(69, 19, -0.005f, -0.12f, 0.01f);// right forearm twist
            Set(70, 13, 0, 0.2f, 0);            // top of the hair

            Matrix[] bindPose = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++)
                bindPose[i] = Matrix.CreateTranslation(m_Offsets[i]);

            m_BindPose = new ReadOnlyCollection<Matrix>(bindPose);
            m_ParentBones = new ReadOnlyCollection<int>((int[])m_Parents.Clone());
        }

        /// <summary>
        /// Bind-pose transforms, each relative to the bone's parent.
        /// </summary>
        public static ReadOnlyCollection<Matrix> BindPose
        {
            get { return m_BindPose; }
        }

        /// <summary>
        /// Each bone's parent, NoParent for the root.
        /// </summary>
        public static ReadOnlyCollection<int> ParentBones
        {
            get { return m_ParentBones; }
        }

        static void Set(int bone, int parent, float x, float y, float z)
        {
            m_Parents[bone] = parent;
            m_Offsets[bone] = new Vector3(x, y, z);
        }

        // Five fingers of three joints each, thumb first; side is 1 for the left hand and -1 for
        // the right.
        static void SetFingers(int firstBone, int hand, int side)
        {
            int bone = firstBone;
            for (int finger = 0; finger < 5; finger++)
            {
                if (finger == 0)
                    Set(bone, hand, side * 0.02f, -0.01f, 0.035f);
                else
                    Set(bone, hand, side * 0.01f, -0.04f, 0.03f - 0.015f * finger);
                Set(bone + 1, bone, 0, -0.03f, 0);
                Set(bone + 2, bone + 1, 0, -0.025f, 0);
                bone += 3;
            }
        }
    }
}
