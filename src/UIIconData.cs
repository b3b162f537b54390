/*
 * Holds an icon's display settings on a component and turns them into a material through an owned
 * IconDataImpl, which keeps that material cached between calls.
 */
using UnityEngine;

public class UIIconData : MonoBehaviour
{
	public enum TYPE
	{
		UNIT,
		WEAPON,
		AVATAR,
		CARD,
		ITEM
	}

	public Texture TextureRGB;

	public Texture TextureAAA;

	public int BackgroundType;

	public int FrameIndex;

	public int RangeIndex;

	public int RarityIndex;

	public int OptionIndex;

	public UIIconData.TYPE IconType;

	public Vector2 Offset = new Vector2(0f, 0f);

	public Vector2 Scale = new Vector2(1f, 1f);

	public Vector2 ImageCenter = new Vector2(0.5f, 0.5f);

	public float ImageAspect = 1f;

	private IconDataImpl mCache = new IconDataImpl();

	public IconDataImpl IconData
	{
		get { return this.mCache; }
		set { this.mCache = value; }
	}

	/// <summary>
	/// An icon prefab carries its settings in a UIIconData beside its PrefabData.
	/// </summary>
	public static UIIconData FromPrefabData(PrefabData data)
	{
		return data.GetComponent<UIIconData>();
	}

	public void OnLoadIconReload(UIIconData loaded)
	{
		this.mCache.Load(loaded);
	}

	/// <summary>
	/// Copies this component's current fields into the cache first, so edits made in the Inspector
	/// or in code take effect, then lets IconDataImpl rebuild only if something changed.
	/// </summary>
	public Material CacheIconMaterial(UIIconFrameMaster ifm)
	{
		this.mCache.Load(this);
		return this.mCache.CacheIconMaterial(ifm);
	}
}
