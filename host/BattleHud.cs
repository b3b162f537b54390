// Example host: the MainStage scene's HUD as the scene held it: the life bar and the clear condition's progress bar
// (each a slider), the movie button, on the in-game control panel.
using UnityEngine;

static class BattleHud
{
	internal static void Build(StageInterfaceController ui)
	{
		var panel = Scenes.Part(ui, "gameControlPanel");
		Scenes.Child(panel, "PlayerLifeBar", typeof(UISlider), typeof(PlayerLifeBar));
		Scenes.Child(panel, "ClearConditionProgressBar", typeof(UISlider), typeof(ClearConditionProgressBar));
		// The movie is art that is not in the tree: a blank placeholder's name.
		Scenes.Child(panel, "PlayMovieButton", typeof(BoxCollider), typeof(PlayMovieButton)).GetComponent<PlayMovieButton>().m_Movie = "blank.mp4";
	}
}
