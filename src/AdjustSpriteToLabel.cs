using UnityEngine;

/// <summary>
/// Spriteのサイズをラベルに合わせる
/// </summary>
public class AdjustSpriteToLabel : MonoBehaviour {

    /// <summary>
    /// 追随するラベル
    /// </summary>
    [SerializeField]
    private UILabel _LabelTarget;

    /// <summary>
    /// 大きさを調整するSprite
    /// </summary>
    [SerializeField]
    private UISprite _SpriteTarget;

    /// <summary>
    /// 余分な大きさX
    /// </summary>
    [SerializeField]
    private int _XSize;

    /// <summary>
    /// 余分な大きさY
    /// </summary>
    [SerializeField]
    private int _YSize;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // This runs every frame so the sprite follows label size changes. A 120x30 label with
        // _XSize 20 and _YSize 10 gives a 140x40 sprite.
        int labelMaxWidth = _LabelTarget.width;
        int labelMaxHeight = _LabelTarget.height;

        _SpriteTarget.width = labelMaxWidth + _XSize;
        _SpriteTarget.height = labelMaxHeight + _YSize;

	}
}
