/*
 * Lets one button in a list show a highlight sprite at a time. A click clears the highlight on
 * every UIButtonHighlight among the list's items, then fades in this button's own highlight.
 */
using UnityEngine;

/// <summary>
/// UIButtonにつけるとボタン状態・ハイライト状態を切り替えられる
/// </summary>
public class UIButtonHighlight : MonoBehaviour
{
	[SerializeField]
	private UISprite _NormalSprite;
	[SerializeField]
	private UISprite _HighlightSprite;

	public bool isHighlight
	{
	    get
		{ 
			// Counts as highlighted only when the sprite exists and its own GameObject is active.
			return _HighlightSprite != null && _HighlightSprite.gameObject.activeSelf;
		}      
	}
	
	public void DisableHighlight()
	{
		OnDisableHighlightFinishied();
	}
	
	private void OnDisableHighlightFinishied()
	{
		if(_HighlightSprite != null)
			_HighlightSprite.gameObject.SetActive(false);
		
	}

	void OnClick() {
		EnableHighlight();
	}

	public void EnableHighlight() {
		if( ! isHighlight) {
				// With a grandparent, each of its children is searched one level down; otherwise
				// siblings under the parent are searched. This button is cleared too before
				// showing again.
				if(transform.parent.parent != null) // スクロールビューが存在しない一覧
				{
					for(int i = 0; i < transform.parent.parent.childCount; i ++)
					{
						Transform	child = transform.parent.parent.GetChild(i);	
						for(int j =0; j < child.childCount; j++)
						{
							Transform	child2 = child.GetChild(j) ;
							UIButtonHighlight bh = child2.GetComponent<UIButtonHighlight>();
							if(bh != null)
							{
								bh.DisableHighlight();
							}
						}
					}
				} else {
					for(int i = 0; i < transform.parent.childCount; i ++)
					{
						Transform	child = transform.parent.GetChild(i);	
						UIButtonHighlight bh = child.GetComponent<UIButtonHighlight>();
						if(bh != null)
						{
							bh.DisableHighlight();
						}
					}
				}
	    
		        if(_HighlightSprite != null)
				{
					_HighlightSprite.gameObject.SetActive(true);
					_HighlightSprite.gameObject.transform.localScale = Vector3.one;

			        // Alpha restarts at 0 and tweens to 1 over 0.5 seconds, with scale reset to
			        // one.
			        _HighlightSprite.alpha=0;
			        TweenAlpha.Begin(_HighlightSprite.gameObject, 0.5f, 1 );
		        }
		}
	}
}
