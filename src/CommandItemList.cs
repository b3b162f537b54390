using UnityEngine;

/// <summary>
/// Lays out visibleItemNum copies of item along a curve: a straight middle band, with the outer
/// items placed by the X/Y curves.
/// </summary>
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
			GameObject gameObject = NGUITools.AddChild(base.gameObject, item);
			UISprite component = gameObject.GetComponent<UISprite>();
			UIDragObject component2 = gameObject.GetComponent<UIDragObject>();
			component2.target = base.transform;
			float num = (float)itemWidth * (float)visibleItemNum;
			// Offset of item i from the row centre: 5 items 100 wide give -200, -100, 0, 100, 200.
			float num2 = ((float)i + 0.5f - 0.5f * (float)visibleItemNum) * (float)itemWidth;
			// Half-width of the straight centre band; items inside it keep their linear x and y =
			// 0.
			float num3 = straightRate * (float)width * 0.5f;
			float x;
			float y;
			if (num2 < 0f - num3)
			{
				// 0 at the band edge and 1 at the row's outer end; this is the parameter for the
				// curves.
				float time = (0f - num2 - num3) / (num * 0.5f - num3);
				x = 0f - itemPositionX.Evaluate(time) * ((float)width * 0.5f - num3) - num3;
				y = itemPositionY.Evaluate(time) * (float)height;
				// Items further out get a lower depth, up to 10 less, so inner items draw on top.
				component.depth = component.depth - Mathf.RoundToInt(time * 10f);
			}
			else if (num3 < num2)
			{
				float time2 = (num2 - num3) / (num * 0.5f - num3);
				x = itemPositionX.Evaluate(time2) * ((float)width * 0.5f - num3) + num3;
				y = itemPositionY.Evaluate(time2) * (float)height;
				component.depth = component.depth - Mathf.RoundToInt(time2 * 10f);
			}
			else
			{
				x = num2;
				y = 0f;
			}
			gameObject.transform.localPosition = new Vector3(x, y, 0f);
		}
	}
}
