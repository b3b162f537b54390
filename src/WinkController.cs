/*
 * Repeats a blink on this GameObject's alpha using NGUI TweenAlpha: fade in, hold, fade out, wait.
 * The cycle runs as a coroutine that starts a new copy of itself at the end of each pass.
 * BeginWink starts it only when it is not already active, and StopWink stops it by name.
 * Subclasses hook OnRegressionCallback, which runs after each fade-out and wait.
 */
using UnityEngine;
using System.Collections;

public class WinkController : MonoBehaviour
{
	private bool			_IsActive	= false;   // 瞬き動作中かどうかのフラグ
	
	[SerializeField]private float			_WinkSpeed	= 1.0f;	// 瞬き速度
	[SerializeField]private float			_WinkKeep	= 1.0f;	// 瞬き休止時間
	[SerializeField]private float			_WinkWait	= 0.2f;	// 瞬き休止時間	
	
	//--------------------------------
	//プロパティ

	public bool IsActive{
		get{return _IsActive;}
	}
	
	//--------------------------------
	//メソッド

	//瞬きを開始
	public void BeginWink(){
		if (_IsActive == false){
			_IsActive = true;
			// The coroutine is started by string name so that StopCoroutine with the same name can
			// stop it, including the copies it starts itself.
			StartCoroutine("BeginEnumeratorWink");
		}
	}
	
	//瞬きを停止
	public void StopWink(){
		StopCoroutine("BeginEnumeratorWink");
		_IsActive = false;
	}

	//終了時に呼ばれるメソッドの定義用
	protected virtual void OnRegressionCallback(){}	
	
	//--------------------------------
	//コルーチン
	//* 一連のアニメーションを行うためのコルーチン	
	private IEnumerator BeginEnumeratorWink()
	{      
        // 開始
		TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, _WinkSpeed, 1);
		tweenAlpha.from = 0.0f;
        // With the defaults, the fade-in plus hold lasts 1 + 1 = 2 s. The fade-out plus wait that
        // follows lasts 1 + 0.2 = 1.2 s.
        yield return new WaitForSeconds(_WinkSpeed + _WinkKeep);
		
		// 休止
		tweenAlpha = TweenAlpha.Begin(gameObject, _WinkSpeed, 0);
        yield return new WaitForSeconds(_WinkWait + _WinkSpeed);
		OnRegressionCallback();
		
		// コルーチンを再起呼び出し
        StartCoroutine("BeginEnumeratorWink");
		yield break;
	}
}
