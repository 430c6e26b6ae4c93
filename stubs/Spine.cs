// Stand-in for the Spine runtime: the skeleton components the game's scripts use. No animation
// is played; the skeleton keeps its colour.
using UnityEngine;

public class Skeleton
{
    public float r = 1f;
    public float g = 1f;
    public float b = 1f;
    public float a = 1f;
}

public class SkeletonAnimation : MonoBehaviour
{
    public Skeleton skeleton = new Skeleton();
}

public class SkeletonUtilityBone : MonoBehaviour
{
    public string boneName;
}
