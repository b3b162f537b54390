/*
 * Drives a full-screen black mesh whose alpha moves between opaque and clear, and uses it to cover
 * scene changes. FadeEffect sets up a fade and Update advances it; at the end, a pending scene
 * name starts SceneLoadAsync, otherwise a pending callback runs, and both are then cleared. Scene
 * loading holds activation back until _AutoNext is set or GotoNextScene is called. Awake stores
 * the instance and hides the object until a fade starts.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneFade : MonoBehaviour
{
	private enum Fade
	{
		In,
		Out
	}
	
	private float fadeTime = 0.5f;
	private float fadeAlpha = 1.0f;
	
	private event Action callback;
	
	private string sceneName;
	
	[SerializeField]
	private Renderer mesh;
	
	private float fStart;
	private float fEnd;
	private float fCurrent;
	private float fPrevTime;
	private float fStep;
    // 読み込み中の非同期処理
	private AsyncOperation _AsyncOp = null;
    private bool _AutoNext=true;        // 自動的に次に進むか？
	
	public static SceneFade instance { get; private set; }
	public bool isFading { get; private set; }
	
	private void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	private void Update()
	{
		if (isFading == false)
		{
			return;
		}
		
		// Progress uses real time, so Time.timeScale does not affect it, and each step is capped
		// at 0.033 s. With fadeTime 0.5, fStep is 2: a 60 fps frame adds about 0.033, and a 0.1 s
		// hitch still adds only 0.066.
		fCurrent += fStep * Mathf.Min(Time.realtimeSinceStartup - fPrevTime, 0.033f);
		fPrevTime = Time.realtimeSinceStartup;
		
		fadeAlpha = Mathf.Lerp(fStart, fEnd, fCurrent);
		mesh.material.color = new Color(0f, 0f, 0f, fadeAlpha);
		if (fCurrent > 1f)
		{
			isFading = false;
			if (string.IsNullOrEmpty(sceneName) == false)
			{
				    // SceneLoadAsyncへ移行
				        StartCoroutine(SceneLoadAsync());
			}
			else if (callback != null)
			{
				callback ();
			}
			sceneName = null;
			callback = null;
			
			// Only a finished fade-in ends at zero alpha, so only then is the mask object hidden.
			// After a fade-out it stays black.
			if (Mathf.Approximately(fadeAlpha, 0f))
			{
				gameObject.SetActive(false);
			}
		}
	}
	
	// 段階的読み込みがあるときの挙動
    public void Set_WaitNextScene( bool _auto )
    {
        _AutoNext = _auto;
    }
    
	public void GotoNextScene()
	{
		if ( _AsyncOp == null )
			return;
		_AsyncOp.allowSceneActivation = true;
        _AutoNext=true;
	}
	
	public float Loading_progress()
	{
		if ( _AsyncOp != null )
			return _AsyncOp.progress;
		return 0f;
	}

	private void FadeEffect(float fDuration, Fade fadeType)
    {
        // Out fades from 0 to 1, so the screen goes black; In fades from 1 to 0.
        fStart = (float)((fadeType == Fade.Out) == true? 0: 1);
        fEnd = (float)((fadeType != Fade.Out) == true ? 0 : 1);
        fCurrent = 0;
        fPrevTime = Time.realtimeSinceStartup;
        fStep = 1 / fDuration;

        gameObject.SetActive(true);
        mesh.material.color = new Color(0f, 0f, 0f, fStart);
        isFading = true;
    }

    public void StartMask()
    {
        gameObject.SetActive(true);
        mesh.material.color = new Color(0f, 0f, 0f, 1);
	}
	/// <summary>
	/// シーンが開始してから、メッシュを隠していくアニメーションを開始する
	/// </summary>
    public void StartSceneWithFadeIn()
    {
        if (isFading)
        {
            return;
        }

        FadeEffect(fadeTime, Fade.In);
	}
	/// <summary>
	/// シーンの切り替えを行う
	/// </summary>
	/// <param name="str_SceneName">Scene name.</param>
	public void ChangeScene(string str_SceneName)
    {
        if (isFading)
        {
            return;
        }
        // The loop ends only once disabling a camera removes it from UICamera.list; with input
        // off, no further taps reach the UI during the fade-out.
        while (UICamera.list.size > 0)
        {
            UICamera.list[0].enabled = false;
        }

        sceneName = str_SceneName;
        FadeEffect(fadeTime, Fade.Out);
    }

	public void FadeOut(Action callback)
	{
		if (isFading)
		{
			return;
		}

		this.callback = callback;

		FadeEffect(fadeTime, Fade.Out);
	}
    
    IEnumerator SceneLoadAsync()
    {
        if( _AsyncOp!=null )
        {
            Debug.LogError( "複数のシーン読み込みが起ころうとしてます。scene[ "+sceneName+" ]" );
            yield break;
        }

        Debug.Log( "SceneLoadAsync: "+sceneName );
        // 次のレベルを読み込んで待機
        _AsyncOp = Application.LoadLevelAsync( sceneName );
        // 待機しているのでとりあえずシーンはアクティブにしない
        _AsyncOp.allowSceneActivation = false;

        float old_progress = 0;
        while( !_AsyncOp.isDone )
        {
            Debug.Log( "シーン読み込み中"+(old_progress*100)+"%" );
            if( old_progress >= 0.9f )
            {
                // 完了したのでbreak
                break;
            }
            old_progress = _AsyncOp.progress;
            yield return new WaitForEndOfFrame();
        }
        if( _AutoNext )
        {
            _AsyncOp.allowSceneActivation = true;
        }
        yield return null;
    }
        
    // ロードが終了したかどうか
    public bool Loading_isEnd()
    {
        // In automatic mode this reports finished at once, even before a load has started.
        if( _AutoNext == true )// 自動的に進む場合
        {
            return true;
        }
        //　手動で遷移を許可するまでロード終了とはしない。
        if( _AsyncOp==null )
        {
            return false;
        }
        if( _AsyncOp.progress >= 0.9f )
        {
            return true;
        }
        return false;
    }

}
