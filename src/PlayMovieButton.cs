/*
 * Plays a full-screen movie from the temporary cache folder on click. It also plays it
 * automatically the first time the game reaches the in-game state, unless the tutorial shortcut is
 * disabled.
 */
using UnityEngine;
using System.Collections;
using System;

public class PlayMovieButton : MonoBehaviour
{
    public string m_Movie;

    // Use this for initialization
    private IEnumerator Start()
    {
        if (ServerAddress.disableTutorialShortcut)
        {
            yield break;
        }

        while (true)
        {
            if (GameController.instance != null &&
                GameController.instance.state == GameController.State.InGame)
            {
                if (!String.IsNullOrEmpty(m_Movie) &&
                    PlayerPrefs.GetInt("movie:" + m_Movie, 0) == 0)
                {
                    PlayerPrefs.SetInt("movie:" + m_Movie, 1);
                    PlayerPrefs.Save();
                    OnPlay(true);
                }
                break;
            }
            yield return 0;
        }
    }

    public void OnClick()
    {
        OnPlay(false);
    }

    public void OnPlay(bool _auto)
    {

        Debug.Log("PlayMovieButton:" + m_Movie);
        // Both branches give CancelOnInput, so auto and manual play behave alike.
        FullScreenMovieControlMode _mode = (_auto == true ) ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.CancelOnInput;
        // パスを通して動画再生
        string filepath = Application.temporaryCachePath + "/" + m_Movie;
        // 動画再生
        Handheld.PlayFullScreenMovie(filepath, Color.black, _mode);
        }
}
