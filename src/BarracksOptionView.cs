/*
 * Opens the option settings panel on page-in and closes it on page-out.
 */
using UnityEngine;

public class BarracksOptionView : SubPageContent
{
	[SerializeField]
	private OptionSettingPanel _OptionPanel;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_OptionPanel.Open();
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		_OptionPanel.Close();
	}
}
