/*
 * Component pairing an animation clip with its bone type name.
 */
using UnityEngine;

public class AssetBundleAnimationClip : MonoBehaviour
{
    public string BoneTypeName;
    public AnimationClip clip;
}
