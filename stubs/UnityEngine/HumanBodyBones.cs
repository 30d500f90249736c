// Stand-in for the Unity engine (UnityEngine.HumanBodyBones): the first humanoid bones, in Unity's order.
namespace UnityEngine
{
	public enum HumanBodyBones
	{
		Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
		LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
		LeftToes, RightToes, LeftEye, RightEye, Jaw, LeftThumbProximal
	}
}
