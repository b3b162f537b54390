/*
 * Footer buttons that switch the main menu. Each click handler passes one MenuComponent value
 * (Home, Stage, Unit, Friend, Barrack or System) to MainMenuController.instance.ChangeMenu, and
 * the class keeps no state of its own.
 */
using UnityEngine;

	/// <summary>
	/// ドロワー内のコントローラー
	/// </summary>
public class FooterController : MonoBehaviour
{
	public FooterController()
	{
	}

	public void OnHomeButtonClicked()
	{
		MainMenuController.instance.ChangeMenu(MenuComponent.Home);
	}

	public void OnStageButtonClicked()
	{
		MainMenuController.instance.ChangeMenu(MenuComponent.Stage);
	}

	public void OnUnitButtonClicked()
	{
		MainMenuController.instance.ChangeMenu(MenuComponent.Unit);
	}

	public void OnFriendButtonClicked()
	{
		MainMenuController.instance.ChangeMenu(MenuComponent.Friend);
	}

	public void OnBarrackButtonClicked()
	{
		MainMenuController.instance.ChangeMenu(MenuComponent.Barrack);
	}

	public void OnSystemButtonClicked()
	{
		MainMenuController.instance.ChangeMenu(MenuComponent.System);
	}
}
