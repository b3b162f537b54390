/*
 * Skill cut-in panel. SetUnit shows the unit's card art, skill name and skill quote; Fire then
 * plays the animation with scaled time stopped. The card loads asynchronously into OnLoadCard,
 * which swaps in a new material. A click or Finish runs the queued finish callbacks, and OnDestroy
 * restores time scale and unhooks the loader.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillCutin : MonoBehaviour
{
	[SerializeField]
	private UITexture unitIcon;
	[SerializeField]
	private UILabel skillNameLabel;
	[SerializeField]
	private MaskUVAnimation uv;
	[SerializeField]
	private UITypewriter	message;
	[SerializeField]
	private GameObject 		messageParent;
	[SerializeField]
	private Vector2 iconSize = new Vector2(560, 800);

	private List<EventDelegate> onFinished = new List<EventDelegate>();

	private IconDataRef m_CardData;

	public void SetUnit(UnitController target)
	{
		m_CardData = null;
		// A fresh material with both textures cleared, so a previous unit's card is not shown
		// while the new one loads.
		var newMaterial = new Material(unitIcon.material);
		newMaterial.SetTexture("_MainTex", null);
		newMaterial.SetTexture("_MainMaskTex", null);
		unitIcon.material = newMaterial;
		// Uses the model ID when it is nonzero, otherwise the unit ID; the card arrives later
		// through OnLoadCard.
		IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(target.mstUnit.model != 0 ? target.mstUnit.model : target.mstUnit.id), string.Empty, OnLoadCard);

		skillNameLabel.text = target.mstSkill == null ? string.Empty : target.mstSkill.skillName;

        string skillMessage = string.Empty;

        // A custom quote comes only from the player's own leader unit or from a friend unit; every
        // other case falls back to the unit's master text.
        if (target.entryUnit != null && Player.user != null)
        {
            if (target.entryUnit.type == EntryUnit.ENTRYTYPE.UNIT || target.entryUnit.type == EntryUnit.ENTRYTYPE.SUMMON)
            {
                if (Player.user.leader_unit_id == target.entryUnit.id)
                {
                    skillMessage = Player.user.skill_words;
                }
            }
			else if (target.entryUnit.type == EntryUnit.ENTRYTYPE.FRIEND)
            {
                Friend f = target.entryUnit.friend;
                if (f != null)
                {
                    skillMessage = f.skill_words;
                }
            }
        }

        if (string.IsNullOrEmpty(skillMessage))
        {
			var unitText = MstUnitText.instance.Search(target.mstUnit.id);
			if (unitText != null)
			{
				skillMessage = unitText.skill;
			}
        }

		message.Reset();
		message.text = skillMessage;
		// The speech box is hidden when neither source gave a quote.
		if(string.IsNullOrEmpty(skillMessage))
		{
			messageParent.SetActive(false);
		}
		else
		{
			messageParent.SetActive(true);
		}
	}

	public void Fire(EventDelegate onAnimationFinished, EventDelegate onFinished)
	{
		gameObject.SetActive(true);

		// Stops scaled time; OnDestroy and SkillMovieController set it back to 1.
		Time.timeScale = 0f;
		var anim = ActiveAnimation.Play(GetComponent<Animation>(), AnimationOrTween.Direction.Forward);
		if (onAnimationFinished != null)
		{
			anim.onFinished.Add(onAnimationFinished);
		}

		if (onFinished != null)
		{
			this.onFinished.Add(onFinished);
		}

		var texture = (unitIcon.mainTexture != null) ? unitIcon.mainTexture : unitIcon.material.mainTexture;
		// With the default 560×800 size, the scale is 1 and the offset is 0; a 280×400 size gives
		// a scale of 0.5 and an x offset of 140 divided by the widget width.
		uv.baseScale.x = iconSize.x / 560f;
		uv.baseScale.y = iconSize.y / 800f;
		uv.baseOffset.x = ((560 - iconSize.x) * uv.baseScale.x) / unitIcon.width;
		uv.baseOffset.y = ((800 - iconSize.y) * uv.baseScale.y) / unitIcon.height;
	}

    private void OnDestroy()
    {
        Time.timeScale = 1f;
		var material = unitIcon.material;
		material.SetTexture("_MainTex", null);
		material.SetTexture("_MainMaskTex", null);
		m_CardData = null;
		IconManager.GetInstance().DelegateUnlink(OnLoadCard);
    }

	/// <summary>
	/// onFinished collects delegates from every Fire call, and Execute runs the ones gathered so
	/// far.
	/// </summary>
	public void Finish()
	{
		EventDelegate.Execute(onFinished);
	}

	private void OnClick()
	{
		Finish();
	}

	private void OnLoadCard(IconDataRef icon)
	{
		m_CardData = icon;
		if (m_CardData != null)
		{			
			var newMaterial = new Material(unitIcon.material);
			newMaterial.SetTexture("_MainTex", m_CardData.Data.TextureRGB);
			newMaterial.SetTexture("_MainMaskTex", m_CardData.Data.TextureAAA);
			unitIcon.material = newMaterial;
			unitIcon.Update();
		}
	}
}
