/*
 * Shows a sequence of tutorial texts in a typewriter label and slides the talk panel in. Execute
 * strips <char> and <title> tags out of each text and records where they sat. UpdateCharacter then
 * applies each tag once the typewriter passes its position, either loading a character picture or
 * setting the caption. OnClickDlg completes or advances the text, and OnSkip makes Update repeat
 * it every frame. After the last text, Close messages a named object and destroys the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPopupDlg : MonoBehaviour
{
	[SerializeField] GameObject m_PopupPivot;       // このピポットで位置調整
	[SerializeField] GameObject m_BottomTalk;		// 下メニュー
	[SerializeField] UILabel m_BottomTalkCaption;
	[SerializeField] UITypewriter m_BottomTalkMessage;
	[SerializeField] UIIcon m_BottomCharPicture;	// 秘書画像 
	[SerializeField] GameObject m_BottomCharFacePivot;	// キャラが画面に寄るように画像位置を調整する参照点

	public class Tag
	{
		public int[] position;
		public string[] title;
		public string[] character;
	}

	const int MAX_CHAR_SIZE = 570;

	string[] m_Texts;
	Tag[] m_Tag;
	int m_Step = 0;
	/// <summary>
	/// Typewriter progress already handled. Starting at -1 lets a tag at position 0 fire on the
	/// first update.
	/// </summary>
	int m_Progress = -1;
	string m_CallbackTarget;
	string m_CallbackMethod;
	string m_CallbackParam;
	bool m_Skip = false;

	public void Execute(string[] texts, string callbackTarget, string callbackMethod, string callbackParam, int offsetY, bool fSkipButton)
	{
        m_PopupPivot.transform.localPosition = new Vector3(0.0f, offsetY, 0.0f);

		m_CallbackTarget = callbackTarget;
		m_CallbackMethod = callbackMethod;
		m_CallbackParam = callbackParam;

		// 初期化
		m_BottomTalkCaption.text = string.Empty;
		m_BottomTalkMessage.text = string.Empty;
		m_BottomTalkMessage.Reset();
        m_BottomCharPicture.IconDataRef = null;
        m_BottomCharPicture.IconData = IconManager.GetInstance().m_EmptyCard;

		// スライド開始位置
		Vector3 top_position = m_BottomTalk.transform.localPosition;
		m_BottomTalk.transform.localPosition = top_position + new Vector3(-1000.0f, 0.0f, 0.0f);
		// The panel starts 1000 units left and springs back to its laid-out place. ignoreTimeScale
		// keeps it moving even when the time scale is zero.
		SpringPosition spring_position = SpringPosition.Begin(m_BottomTalk.gameObject, top_position, 15.0f);
		spring_position.ignoreTimeScale = true;

		// 説明文をトークン解析
		m_Step = 0;
		m_Progress = -1;
		m_Texts = texts;
		// m_Texts is the same array as texts, so stripping tags below also rewrites the caller's
		// strings in place.
		m_Tag = new Tag[texts.Length];
		for (int i = 0; i < m_Texts.Length; i++)
		{
			m_Tag[i] = new Tag();
			List<int> list_position = new List<int>();
			List<string> list_character = new List<string>();
			List<string> list_title = new List<string>();
			for (; ; )
			{
				// Each pass removes only the earliest complete tag pair and then rescans, so the
				// recorded positions are indices into the already-stripped text. For example,
				// "Hi<char>12</char> there<title>Boss</title>!" yields character "12" at 2, then
				// title "Boss" at 8, leaving "Hi there!".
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
					// Each tag adds one slot to all three lists, with null in the field it lacks,
					// so the indices stay aligned.
					list_title.Add(null);
					// Cuts from the opening tag through the closing one: for "<char>12</char>" at
					// 2, char_end is 10, so 10 - 2 + 7 = 15 characters are removed.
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
		// While skipping, each frame runs one click, finishing the current text or moving to the
		// next, until Close.
		if (m_Skip)
		{
			// スキップ実施
			OnClickDlg();
		}
		else
		{
			UpdateCharacter();
		}
	}

	void UpdateCharacter()
	{
		// 画像用のキャラが出た順にセレクトされた画像を差し替えていく
		if (m_Step < m_Texts.Length)
		{
			// Captions are applied in text order, so when several are crossed in one frame the
			// latest in the text is written last and stays shown.
			for (int i = 0; i < m_Tag[m_Step].position.Length; i++)	// 前から順に適用して一番最後に出てきたものにするため
			{
				// Fires the tags whose position lies above m_Progress and at or below the current
				// progress, so each tag fires once. For example, progress moving from 5 to 9 fires
				// a tag at 8.
				if (m_Progress < m_Tag[m_Step].position[i] && m_Tag[m_Step].position[i] <= m_BottomTalkMessage.progress)
				{
					int id;
					// Character tags hold a unit id. The full image uses the unit's model id
					// unless that is 0, in which case it uses the unit id.
					if (m_Tag[m_Step].character[i] != null && int.TryParse(m_Tag[m_Step].character[i], out id))
					{
						var unit = MstUnit.instance.Search(id);
						if (unit != null)
						{
							// 読み込む前に一回Nullを入れてチラつきを消してから新しいのを入れる
							m_BottomCharPicture.IconDataRef = null;
							m_BottomCharPicture.IconData = IconManager.GetInstance().m_EmptyCard;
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
			// Shifts the picture so the image's marked centre lands on the face pivot; width 285
			// and centre x 0.4 move it 28.5 right. It then slides in from 1000 units right.
			Vector3 end_position = new Vector3(char_position.x + m_BottomCharPicture.width * (0.5f - icon.Data.ImageCenter.x), m_BottomCharFacePivot.transform.localPosition.y + m_BottomCharPicture.height * (0.5f - icon.Data.ImageCenter.y), 0.0f);
			m_BottomCharPicture.transform.localPosition = end_position + new Vector3(1000.0f, 0.0f, 0.0f);
			SpringPosition spring_position = SpringPosition.Begin(m_BottomCharPicture.gameObject, end_position, 15.0f);
			spring_position.ignoreTimeScale = true;
		}
	}

	void OnClickDlg()
	{
		// A click on unfinished text shows the rest and applies any remaining tags. Only a click
		// on finished text advances.
		if (!m_BottomTalkMessage.isComplete)
		{
			// 途中で終わってたらとりあえず説明文全部出す
			m_BottomTalkMessage.Complete();
			UpdateCharacter();
			return;
		}
		else
		{
			// 次の説明文
			m_Step++;
			if (m_Step < m_Texts.Length)
			{
				m_BottomTalkMessage.Reset();
				m_BottomTalkMessage.text = m_Texts[m_Step];
				// Reset so the tags of the new text fire from position 0.
				m_Progress = -1;
			}
			else
			{
				// 終わり
				// 解放
				Close();
				m_Skip = false;
			}
		}
	}

	void OnSkip()
	{
		m_Skip = true;
	}

	void Close()
	{
		// チュートリアルに制御を返す。
		if (m_CallbackTarget.CompareTo(string.Empty) != 0)
		{
			GameObject obj = GameObject.Find(m_CallbackTarget);
			if (obj != null)
			{
				obj.SendMessage(m_CallbackMethod, m_CallbackParam, SendMessageOptions.DontRequireReceiver);
			}
			// Cleared after sending so that OnDestroy does not message the tutorial a second time.
			m_CallbackTarget = string.Empty;
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Also returns control when the dialog is destroyed some other way. If Close already sent the
	/// message, this does nothing.
	/// </summary>
	void OnDestroy()
	{
		// チュートリアルに制御を返す。
		if (m_CallbackTarget.CompareTo(string.Empty) != 0)
		{
			GameObject obj = GameObject.Find(m_CallbackTarget);
			if (obj != null)
			{
				obj.SendMessage(m_CallbackMethod, m_CallbackParam, SendMessageOptions.DontRequireReceiver);
			}
			m_CallbackTarget = string.Empty;
		}
	}
}
