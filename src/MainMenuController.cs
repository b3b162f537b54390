/*
 * Keeps a static reference to the last controller that ran Awake. It shows exactly one panel of
 * menuComponents, chosen by the MenuComponent value used as an array index, so the array must
 * follow the enum's order. Start shows Home and begins the scene fade-in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class MainMenuController : MonoBehaviour
{
    public static MainMenuController instance { get; private set; }
    public int headerSize;
    public int footerSize;
    public GameObject[] menuComponents;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ChangeMenu(MenuComponent.Home);
        SceneFade.instance.StartSceneWithFadeIn();
    }

    public void ChangeMenu(MenuComponent menu)
    {
        for (int i = 0; i < menuComponents.Length; ++i)
        {
            menuComponents[i].SetActive(i == (int)menu);
        }
    }
}
