/*
 * Describes one serialized step of a staged movie, where the Function value decides which of the
 * shared, general-purpose fields matter. copyFrom duplicates every serialized field from another
 * event. clean drops the object and text references the current Function does not use, and leaves
 * numeric fields and enum targets as they are.
 */
using UnityEngine;
using System.Diagnostics;
using System;
using Debug=UnityEngine.Debug;

[Serializable]
public class MovieEvent
{
[SerializeField]
public Function function;			// ファンクション
[SerializeField]
public UnitTarget unitTarget;     // Player
[SerializeField]
public VisibleTarget visibleTarget;     // 表示するもの
[SerializeField]
public TalkTarget talkTarget;     // Player
[SerializeField]
public ScaleTarget scaleTarget;     // Player
[SerializeField]
public PrefabAnchor prefabAnchor;     // ルートor親
[SerializeField]
public int id;							// Fairyで使用
[SerializeField]
public Vector3 vector;			// (汎用)
[SerializeField]
public float value;				// (汎用)
[SerializeField]
public float duration;			// (汎用)
[SerializeField]
public float wait;				// (汎用)
[SerializeField]
public string message;			// メッセージ
[SerializeField]
public SpeedCurve speedcurve;	// モーションパスの通過スピードの緩急
[SerializeField]
public GameObject motionPathBegin;	// モーションパスの始点
[SerializeField]
public GameObject motionPath;	// モーションパス、移動しない時はnull
[SerializeField]
public GameObject prefab;       // プレハブ
[SerializeField]
public StockMotion stockMotion;	// ストックモーション
[SerializeField]
public StageMovie subMovie;       // サブムービー
[SerializeField]
public bool disable;
/// <summary>
/// Unity does not serialize this auto-property, and copyFrom does not copy it, so a copied event
/// keeps whatever cache it already held.
/// </summary>
public AnimClipDataRef animClipCache {get; set; } // アニメクリップのキャッシュ

public enum Function
{
	Visible,        // 　可視・不可視
	Forcus,         // カメラ注視目標
	Turn,           // ターン進行
	Talk,           // 吹き出し
	TapWait,        // タップでの進行待ち
	CameraPath,     // カメラをモーションパスで移動
	CharPath,       // キャラクターをモーションパスで移動
	CharStockMotion,// キャラクターのストックモーション
	Narration,      // ナレーション
	CameraMove,     // カメラの移動
	CharMove,       // キャラクターの移動
	EditorPlaySpeed,// ※エディタのみ、再生スピード変更
	EditorPlayPause,// ※エディタのみ、再生一時停止
	TalkReset,      // ※エディタのみ、吹き出し再設定
	Invisible,      // 指定対象不可視
	FieldOfView,    // カメラ視野角指定
	ModelScale,     // モデルスケール指定
	Chat,           // チャット
	ChatNarration,  // チャットナレーション
	ChatReset,      // ※エディタのみ、チャット再設定
	BGFieldOfView,  // 背景視野角指定
	SubMovie,       // サブムービー
	StopWatch,      // ストップウォッチ
	/// <summary>
	/// Pinned to 24, so the members after it take 25 through 31 and no member has 23; Unity saves
	/// enum fields by number, so reordering or inserting members here changes what stored events
	/// mean.
	/// </summary>
	PrefabCreate = 24,   // プレハブ作成
	PrefabMotion,   // プレハブのモーションパス移動
	CharShadow,     // キャラクターの影の調整
	NamePlate,      // キャラクターのネームプレートを変更
	PlayBGM,        // BGMを再生
	PlaySE,         // SEを再生
	PlayVoice,		// ボイスを再生
	PlayAnimClip,   // アニメクリップを再生
};

public enum VisibleTarget
{
	Player,			// プレイヤー
	NPC,			// NPC
	Enemy,			// エネミー
	Fairy,			// 妖精
}
public enum UnitTarget
{
	Player,			// プレイヤー
	NPC,			// NPC
	Enemy,			// エネミー
}
public enum TalkTarget
{
	Player,			// プレイヤー
	NPC,			// NPC
	Enemy,			// エネミー
	UnitID,			// Unit.json の ID 指定
}
public enum ScaleTarget
{
	Player,			// プレイヤー
	NPC,			// NPC
	Enemy,			// エネミー
	SkyBox,			// 空
}
public enum SpeedCurve
{
	Uniform,		// チャートのまま
	SlowDown,		// スローダウン
	SpeedUp,		// スピードアップ
}
public enum StockMotion
{
	Idle,
	Run,
	Dead,
	Attack,
	AttackIdle,
	Skill,
	SkillCutin,
	Knockback,
	Rolling,
	Enter,
	Cutin,
	Jump,
	Withdraw,
	IdleRelax,
}
public enum PrefabAnchor
{
	Root,			// ルート
	Camera,			// カメラ
}
	/// <summary>
	/// コピー
	/// </summary>
/// <param name="e">コピー元イベントデータ</param>
public void copyFrom( MovieEvent e )
{
	// Vector is a struct, so it is duplicated; the GameObject and StageMovie fields end up
	// pointing at the same objects as the source.
	function = e.function;
	unitTarget = e.unitTarget;
	visibleTarget = e.visibleTarget;
	talkTarget = e.talkTarget;
	scaleTarget = e.scaleTarget;
	prefabAnchor = e.prefabAnchor;
	id = e.id;
	vector = e.vector;
	value = e.value;
	duration = e.duration;
	wait = e.wait;
	message = e.message;
	speedcurve = e.speedcurve;
	motionPathBegin = e.motionPathBegin;
	motionPath = e.motionPath;
	prefab = e.prefab;
	stockMotion = e.stockMotion;
	subMovie = e.subMovie;
	disable = e.disable;
}
/// <summary>
/// Clearing unused references stops this event from holding a GameObject or StageMovie left over
/// from an earlier Function.
/// </summary>
public void clean()
{
	// Functions not listed here, such as PlayAnimClip, match no case and keep every field.
	switch( function )
	{
	case Function.Visible:
	case Function.Forcus:
	case Function.Turn:
	case Function.TapWait:
	case Function.CharStockMotion:
	case Function.EditorPlaySpeed:
	case Function.EditorPlayPause:
	case Function.TalkReset:
	case Function.Invisible:
	case Function.FieldOfView:
	case Function.ModelScale:
	case Function.ChatReset:
	case Function.BGFieldOfView:
	case Function.StopWatch:
	case Function.CharShadow:
	case Function.PlayBGM:
	case Function.PlaySE:
	case Function.PlayVoice:
		// These functions use no message, path, prefab or sub-movie, so every reference slot is
		// cleared.
		message = string.Empty;
		motionPathBegin = null;
		motionPath = null;
		prefab = null;
		subMovie = null;
		break;

	case Function.Talk:
	case Function.Narration:
	case Function.Chat:
	case Function.ChatNarration:
	case Function.PrefabMotion:
	case Function.NamePlate:
		// Text-based functions keep message and drop the other references.
		motionPathBegin = null;
		motionPath = null;
		prefab = null;
		subMovie = null;
		break;

	case Function.CameraPath:
	case Function.CharPath:
		// Path moves keep only motionPath, the path they follow.
		message = string.Empty;
		motionPathBegin = null;
		prefab = null;
		subMovie = null;
		break;

	case Function.CameraMove:
	case Function.CharMove:
		// Moves keep both motionPathBegin and motionPath.
		message = string.Empty;
		prefab = null;
		subMovie = null;
		break;

	case Function.SubMovie:
		// Only subMovie survives for a sub-movie event.
		message = string.Empty;
		motionPathBegin = null;
		motionPath = null;
		prefab = null;
		break;

	case Function.PrefabCreate:
		// Prefab creation keeps prefab and motionPath.
		message = string.Empty;
		motionPathBegin = null;
		subMovie = null;
		break;
	}
}
}
