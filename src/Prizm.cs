/*
 * Strips textures from a card board's materials so the board can be reused. TextureNames gives,
 * for each material slot, the shader properties to set to null.
 */
using UnityEngine;

/// <summary>
/// カードの板（プリズム効果つき）。MeshRenderer のマテリアルは 0 台紙, 1 絵, 2 フレーム, 3 裏面
/// </summary>
public class Prizm : MonoBehaviour
{
	/// <summary>プリズム効果のブロック数（UICardData.BlockSize）</summary>
	public int blockSize = 65;

	/// <summary>表示サイズ</summary>
	public int width;
	public int height;

	// マテリアルごとに消すテクスチャ
	static readonly string[][] TextureNames = {
		new string[] { "_MainTex", "_MaskTex", "_PrizmTex", "_LookupTex" },
		new string[] { "_MainTex", "_MaskTex" },
		new string[] { "_MainTex", "_MaskTex" },
		new string[] { "_MainTex" },
	};

	/// <summary>
	/// 板のテクスチャを外す。keepArt なら絵（マテリアル 1）は残す（装備カードは絵を使わない）
	/// </summary>
	public static void Clear(Prizm prizm, bool keepArt = false)
	{
		if (prizm == null)
		{
			return;
		}
		MeshRenderer mr = prizm.gameObject.GetComponent<MeshRenderer>();
		if (mr == null)
		{
			return;
		}
		// Reading Renderer.materials gives this renderer its own material instances, so the
		// clearing below leaves the shared material assets unchanged.
		Material[] materials = mr.materials;
		// Both bounds are checked, so a renderer with two materials clears only slots 0 and 1, and
		// any slot past 3 is left as it is.
		for (int i = 0; i < materials.Length && i < TextureNames.Length; i++)
		{
			if (keepArt && i == 1)
			{
				continue;
			}
			foreach (string name in TextureNames[i])
			{
				materials[i].SetTexture(name, null);
			}
		}
	}
}
