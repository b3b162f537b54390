/*
 * Slides a sub page in from the right and back out with spring motion, and forwards each lifecycle
 * step to the optional SubPageContent. BeginPageIn places the pivot at x = 1280 and resets the
 * in-spring. PageIn moves the pivot toward 0 on each call and reports done when the spring snaps,
 * and EndPageIn pins it at the origin. Page-out runs the reverse toward 1280 and then deactivates
 * the pivot.
 */
using UnityEngine;

public class SubPageControl : WindowControl
{
	[SerializeField] GameObject m_Pivot;
	[SerializeField] SubPageContent m_Content;

	PositionSpring m_PageFadeOutSpring = new PositionSpring();
	PositionSpring m_PageFadeInSpring = new PositionSpring();

	void Start()
	{
		m_PageFadeOutSpring.SetKV(40.0f, 32.0f, 0.0f, 320.0f);
		m_PageFadeInSpring.SetKV(100.0f, 16.0f, 0.0f, 0.5f);
	}

	/// <summary>
	/// Always reports that a page-out is needed, whatever the next moniker.
	/// </summary>
	public override bool isNeedToPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
	{
		return true;
	}

	public override void BeginPageIn(WinMoniker thisMoniker, WinMoniker prevMoniker)
	{
		Vector3 localPosition;

		localPosition = m_Pivot.transform.localPosition;
		localPosition.x = 1280;
		m_Pivot.transform.localPosition = localPosition;

		m_Pivot.SetActive(true);

		m_PageFadeInSpring.Reset();

		if (m_Content != null)
		{
			m_Content.BeginPageIn(thisMoniker);
		}
	}

	public override bool PageIn(float dt, WinMoniker thisMoniker, bool skipTransition)
	{
		float target;
		Vector3 localPosition;

		target = 0;
		localPosition = m_Pivot.transform.localPosition;
		localPosition.x = m_PageFadeInSpring.Update(target, localPosition.x, dt, skipTransition);
		m_Pivot.transform.localPosition = localPosition;

		return m_PageFadeInSpring.Snapped;
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
		m_Pivot.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_Pivot.SetActive(true);
		if (m_Content != null)
		{
			m_Content.EndPageIn(thisMoniker);
		}
	}

	public override void BeginPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
	{
		// Only the out-spring is reset, so the slide starts from wherever page-in left the pivot,
		// normally 0.
		m_PageFadeOutSpring.Reset();

		if (m_Content != null)
		{
			m_Content.BeginPageOut(thisMoniker);
		}
	}

	public override bool PageOut(float dt, WinMoniker thisMoniker, bool skipTransition)
	{
		float target;
		Vector3 localPosition;

		target = 1280.0f;
		localPosition = m_Pivot.transform.localPosition;
		localPosition.x = m_PageFadeOutSpring.Update(target, localPosition.x, dt, skipTransition);
		m_Pivot.transform.localPosition = localPosition;

		return m_PageFadeOutSpring.Snapped;
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		m_Pivot.SetActive(false);
		if (m_Content != null)
		{
			m_Content.EndPageOut(thisMoniker);
		}
	}

}
