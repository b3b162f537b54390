/*
 * Combines the tutorial talk panel with a cursor aimed at a hooked button. Execute parses <char>
 * and <title> tags out of each text as the plain popup does and slides the panel in unless
 * skipTransition is set. Each Update applies the tags the typewriter has passed, then aims the
 * cursor pivot at the button. The dialog destroys itself once the hook is gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPopupDlgWithCursor : MonoBehaviour
{
	[SerializeField] GameObject m_PopupPivot;       // このピポットで位置調整
	[SerializeField] GameObject m_BottomTalk;		// 下メニュー
	[SerializeField] UILabel m_BottomTalkCaption;
	[SerializeField] UITypewriter m_BottomTalkMessage;
	[SerializeField] UIIcon m_BottomCharPicture;	// 秘書画像 
	[SerializeField] GameObject m_BottomCharFacePivot;	// キャラが画面に寄るように画像位置を調整する参照点
	[SerializeField] GameObject m_Pivot;	// 楕円回転軸
	[SerializeField] Camera m_PivotCamera;	// 回転軸基点

	public class Tag
	{
		public int[] position;
		public string[] title;
		public string[] character;
	}

	const int MAX_CHAR_SIZE = 570;

	TutorialButtonHook m_Hook;

	string[] m_Texts;
	Tag[] m_Tag;
	int m_Step = 0;
	int m_Progress = -1;
    /// <summary>
    /// When set, the panel and the character picture appear in place instead of sliding in.
    /// </summary>
    bool m_SkipTransition;

	public void Execute(TutorialButtonHook hook, string[] texts, int offsetY, bool skipTransition)
	{
        m_PopupPivot.transform.localPosition = new Vector3(0.0f, offsetY, 0.0f);

		m_Hook = hook;
        m_SkipTransition = skipTransition;

		// 初期化
		m_BottomTalkCaption.text = string.Empty;
		m_BottomTalkMessage.text = string.Empty;
		m_BottomTalkMessage.Reset();
        m_BottomCharPicture.IconDataRef = null;
        m_BottomCharPicture.IconData = IconManager.GetInstance().m_EmptyCard;

        if (!m_SkipTransition)
        {
            // スライド開始位置
            Vector3 top_position = m_BottomTalk.transform.localPosition;
            m_BottomTalk.transform.localPosition = top_position + new Vector3(-1000.0f, 0.0f, 0.0f);
            SpringPosition spring_position = SpringPosition.Begin(m_BottomTalk.gameObject, top_position, 15.0f);
            spring_position.ignoreTimeScale = true;
        }

		// 説明文をトークン解析
		m_Step = 0;
		// -1 lets a tag at position 0 fire in the first update.
		m_Progress = -1;
		m_Texts = texts;
		// texts and m_Texts share one array, so each stripped string replaces the caller's entry.
		m_Tag = new Tag[texts.Length];
		for (int i = 0; i < m_Texts.Length; i++)
		{
			m_Tag[i] = new Tag();
			List<int> list_position = new List<int>();
			List<string> list_character = new List<string>();
			List<string> list_title = new List<string>();
			for (; ; )
			{
				// Only the earlier of the two tag pairs is cut per pass, and then all four indices
				// are searched again. Each position therefore counts characters in the text with
				// earlier tags removed. For example, "<title>Hi</title>A<char>3</char>" gives the
				// title at 0, then character "3" at 1.
				int char_begin = m_Texts[i].IndexOf("<char>");
				int char_end = m_Texts[i].IndexOf("</char>");
				int title_begin = m_Texts[i].IndexOf("<title>");
				int title_end = m_Texts[i].IndexOf("</title>");
				bool char_size = false;
				bool title_size = false;
				if (0 <= char_begin && char_begin < char_end)
				{
					if (0 <= title_begin && title_begin < title_end)
					{
						//どっちも
						if (char_begin < title_begin)
						{
							char_size = true;
						}
						else
						{
							title_size = true;
						}
					}
					else
					{
						//キャラだけ
						char_size = true;
					}
				}
				else if (0 <= title_begin && title_begin < title_end)
				{
					//タグだけ
					title_size = true;
				}
				else
				{
					// 終わり
					break;
				}

				if (char_size)
				{
					//キャラ
					list_position.Add(char_begin);
					list_character.Add(m_Texts[i].Substring(char_begin + "<char>".Length, char_end - char_begin - "<char>".Length));
					list_title.Add(null);
					// The cut covers both tags and the content: for "<char>3</char>" at 1,
					// char_end is 8, so 8 - 1 + 7 = 14 characters are removed.
					texts[i] = texts[i].Remove(char_begin, char_end - char_begin + "</char>".Length);
				}

				if (title_size)
				{
					//タイトルタグ
					list_position.Add(title_begin);
					list_character.Add(null);
					list_title.Add(m_Texts[i].Substring(title_begin + "<title>".Length, title_end - title_begin - "<title>".Length));
					texts[i] = texts[i].Remove(title_begin, title_end - title_begin + "</title>".Length);
				}
			}

			// リストを配列にして登録
			m_Tag[i].position = list_position.ToArray();
			m_Tag[i].character = list_character.ToArray();
			m_Tag[i].title = list_title.ToArray();
		}

		// 最初の説明文をセット
		m_BottomTalkMessage.text = m_Texts[m_Step];
		m_BottomTalkCaption.text = string.Empty;
	}

	void Update()
	{
		// Tags are applied before the hook check, so text progress is still handled on the frame
		// the dialog destroys itself.
		UpdateCharacter();

		//===== 自身を回転 =====

		if (m_Hook == null)
		{
			Destroy(gameObject);
			return;
		}

		// フックしたボタンを検索
		var scene = m_Hook.Widget.GetComponentInParent<UIRoot>();

		// ボタンの親UIにレイヤーの合うカメラゲームオブジェクトがあるかどうか
		Camera camera_r = null;
		foreach (Camera camera in scene.GetComponentsInChildren<Camera>())
		{
			// The widget's layer becomes a bit, e.g. layer 8 is 256, which is tested against each
			// camera's culling mask. The first match is used.
			if ((camera.cullingMask & (1 << m_Hook.Widget.gameObject.layer)) != 0)
			{
				camera_r = camera;
				break;
			}
		}
		if (camera_r == null)
		{
			// With no matching camera, the pivot keeps its last place for this frame.
			return;
		}

		// スクリーン座標↓変換
		var viewportPoint = camera_r.WorldToViewportPoint(m_Hook.transform.position);

		var center = new Vector3(0.5f, 0.5f, 0.0f);
		if ((viewportPoint - center).magnitude < 0.01f)
		{
			// 上を指させたいので調整
			viewportPoint.y += 0.01f;
		}

		// テキストの向きを中心から外向きに調整
		var lookAt = Vector3.Scale(viewportPoint - new Vector3(0.5f, 0.5f, 0.0f), new Vector3(2.0f, 2.0f, 1.0f)).normalized;

		// 回転軸をボタン座標↓移動
		m_Pivot.transform.position = m_PivotCamera.ViewportToWorldPoint(viewportPoint);
		// 回転軸を回転
		m_Pivot.transform.up = lookAt;
	}

	void UpdateCharacter()
	{
		// 画像用のキャラが出た順にセレクトされた画像を差し替えていく
		if (m_Step < m_Texts.Length)
		{
			// Captions are written in text order, so when several tags are crossed at once the
			// latest one in the text is the one left showing.
			for (int i = 0; i < m_Tag[m_Step].position.Length; i++)	// 前から順に適用して一番最後に出てきたものにするため
			{
				// A tag fires only when progress has passed it since the last frame, meaning its
				// position is above m_Progress and at most the current progress.
				if (m_Progress < m_Tag[m_Step].position[i] && m_Tag[m_Step].position[i] <= m_BottomTalkMessage.progress)
				{
					int id;
					if (m_Tag[m_Step].character[i] != null && int.TryParse(m_Tag[m_Step].character[i], out id))
					{
						var unit = MstUnit.instance.Search(id);
						if (unit != null)
						{
							// 読み込む前に一回Nullを入れてチラつきを消してから新しいのを入れる
							m_BottomCharPicture.IconDataRef = null;
							m_BottomCharPicture.IconData = IconManager.GetInstance().m_EmptyCard;
							// Uses the unit's model id when it is non-zero, otherwise the unit's
							// own id; model 0 with id 12 loads id 12's image.
							IconManager.GetInstance().LoadFull(ResourceNames.ModelFull(unit.model != 0 ? unit.model : unit.id), string.Empty, OnLoadChar);
						}
					}
					if (m_Tag[m_Step].title[i] != null)
					{
						m_BottomTalkCaption.text = m_Tag[m_Step].title[i];
					}
				}
			}
			m_Progress = m_BottomTalkMessage.progress;
		}
	}

	void OnLoadChar(IconDataRef icon)
	{
		if (icon != null)
		{
            m_BottomCharPicture.IconDataRef = icon;
			// 元画像で顔の位置にくるようにスケールと位置の調整
			m_BottomCharPicture.width = Mathf.RoundToInt(MAX_CHAR_SIZE * icon.Data.ImageAspect);
			m_BottomCharPicture.height = MAX_CHAR_SIZE;

			// スライド開始位置
			Vector3 char_position = m_BottomCharFacePivot.transform.localPosition;
			// Offsets by (0.5 - centre) times the size so the image's marked centre meets the face
			// pivot. Centre y 0.7 with height 570 moves it 114 down.
			Vector3 end_position = new Vector3(char_position.x + m_BottomCharPicture.width * (0.5f - icon.Data.ImageCenter.x), m_BottomCharFacePivot.transform.localPosition.y + m_BottomCharPicture.height * (0.5f - icon.Data.ImageCenter.y), 0.0f);
            if (!m_SkipTransition)
            {
                m_BottomCharPicture.transform.localPosition = end_position + new Vector3(1000.0f, 0.0f, 0.0f);
                SpringPosition spring_position = SpringPosition.Begin(m_BottomCharPicture.gameObject, end_position, 15.0f);
                spring_position.ignoreTimeScale = true;
            }
            else
            {
                // Without a transition, the picture is placed directly at its final spot.
                m_BottomCharPicture.transform.localPosition = end_position;
            }
		}
	}
}
