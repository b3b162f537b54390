/*
 * Creates visibleItemNum copies of an item in a row centred on this object. The middle band stays
 * straight, the outer items bend along two curves, and their depth drops toward the ends. Each
 * copy's drag target is this transform, so dragging any item moves the whole row.
 */
using UnityEngine;

public class CommandItemList : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve itemPositionX;

	[SerializeField]
	private AnimationCurve itemPositionY;

	[SerializeField]
	private int itemWidth;

	[SerializeField]
	private int width;

	[SerializeField]
	private int height;

	[SerializeField]
	private float straightRate;

	[SerializeField]
	private int visibleItemNum;

	[SerializeField]
	private GameObject item;

	private void Awake()
	{
		for (int i = 0; i < visibleItemNum; i++)
		{
			GameObject itemObject = NGUITools.AddChild(base.gameObject, item);
			UISprite sprite = itemObject.GetComponent<UISprite>();
			UIDragObject dragObject = itemObject.GetComponent<UIDragObject>();
			dragObject.target = base.transform;
			float rowWidth = (float)itemWidth * visibleItemNum;
			float linearX = (i + 0.5f - 0.5f * visibleItemNum) * itemWidth;
			float straightHalfWidth = straightRate * width * 0.5f;
			float x;
			float y;
			if (linearX < 0f - straightHalfWidth)
			{
				// An outer item's distance past the straight band is mapped to 0..1 over the rest
				// of the half row. With 5 items of width 100, width 500 and straightRate 0.4, the
				// band's half-width is 100; item 0 sits at -200, so time is 100/150, about 0.67,
				// and its depth drops by 7.
				float time = (0f - linearX - straightHalfWidth) / (rowWidth * 0.5f - straightHalfWidth);
				x = 0f - itemPositionX.Evaluate(time) * (width * 0.5f - straightHalfWidth) - straightHalfWidth;
				y = itemPositionY.Evaluate(time) * height;
				sprite.depth = sprite.depth - Mathf.RoundToInt(time * 10f);
			}
			else if (straightHalfWidth < linearX)
			{
				float time = (linearX - straightHalfWidth) / (rowWidth * 0.5f - straightHalfWidth);
				x = itemPositionX.Evaluate(time) * (width * 0.5f - straightHalfWidth) + straightHalfWidth;
				y = itemPositionY.Evaluate(time) * height;
				sprite.depth = sprite.depth - Mathf.RoundToInt(time * 10f);
			}
			else
			{
				x = linearX;
				y = 0f;
			}
			itemObject.transform.localPosition = new Vector3(x, y, 0f);
		}
	}
}
