/*
 * Defines Unity layer indices and NavMesh area indices as integer constants, each followed by a
 * bit mask made by shifting 1 left by that index. The index form fits APIs that take a single
 * layer or area number, and the mask form fits APIs that take a set of them. Masks can be OR-ed
 * together to cover several layers at once. The layer constants and the NAVMESH constants are
 * separate numbering spaces that reuse the same small numbers, so a value from one must not be
 * passed where the other is expected.
 */
using UnityEngine;


/// <summary>
/// 画面上の何に、処理を適用したいかを区別する
/// </summary>
public class LayerSettings{
	/// <summary>
	/// マップに配置された範囲オブジェクト
	/// </summary>
	public const int DEFAULT = 0;
	/// <summary>
	/// Each mask has exactly one bit set, at the position given by its index, so DEFAULT (0) gives
	/// 1 and IGNORE_RAYCAST (2) gives 4.
	/// </summary>
	public const int DEFAULT_MASK = 1 << DEFAULT;

	/// <summary>
	/// Unity3D標準「TransparentFX」
	/// </summary>
	public const int TRANSPARENT_FX = 1;
	public const int TRANSPARENT_FX_MASK = 1 << TRANSPARENT_FX;

	/// <summary>
	/// Unity3D標準「IgnoreRaycast」
	/// </summary>
	public const int IGNORE_RAYCAST = 2;
	public const int IGNORE_RAYCAST_MASK = 1 << IGNORE_RAYCAST;

	/// <summary>
	/// ItemとCharacter以外のオブジェクト。
	/// なので厳密にいえば一番背後の背景の前
	/// </summary>
	public const int WATER = 4;
	public const int WATER_MASK = 1 << WATER;

	/// <summary>
	/// Unity3D標準「UI」
	/// </summary>
	public const int GUI = 8;
	public const int GUI_MASK = 1 << GUI;
	
	/// <summary>
	/// 2D限定で表示される背景。
	/// NGUIのBackgroundDepth5と被っているので最初の背景はすべてここに置くこと。
	/// </summary>
	public const int BACKGROUND2D = 9;
	/// <summary>
	/// BACKGROUND2D is 9, so its mask is 1 &lt;&lt; 9 = 512.
	/// </summary>
	public const int BACKGROUND2D_MASK = 1 << BACKGROUND2D;

	/// <summary>
	/// 範囲オブジェクト後述の味方、敵キャラ、敵アイテムなどと物理判定する最前面の背景。
	/// まず通常使わない。
	/// </summary>
	public const int RAYCAST_TARGET = 11;
	public const int RAYCAST_TARGET_MASK = 1 << RAYCAST_TARGET;

	public const int FIELD_OBJECT = 12;
	public const int FIELD_OBJECT_MASK = 1 << FIELD_OBJECT;
	
	public const int FIELD_TRIGGER = 13;
	public const int FIELD_TRIGGER_MASK = 1 << FIELD_TRIGGER;
	
	public const int FIELD = 14;
	/// <summary>
	/// FIELD is 14, so its mask is 16384. Combining masks works by bitwise OR: PLAYER_UNIT_MASK |
	/// ENEMY_UNIT_MASK = 32768 + 65536 = 98304.
	/// </summary>
	public const int FIELD_MASK = 1 << FIELD;
	
	public const int PLAYER_UNIT = 15;
	public const int PLAYER_UNIT_MASK = 1 << PLAYER_UNIT;
	
	public const int ENEMY_UNIT = 16;
	public const int ENEMY_UNIT_MASK = 1 << ENEMY_UNIT;
	
	public const int PLAYER_ATTACK = 17;
	public const int PLAYER_ATTACK_MASK = 1 << PLAYER_ATTACK;

	public const int ENEMY_ATTACK = 18;
	public const int ENEMY_ATTACK_MASK = 1 << ENEMY_ATTACK;

	public const int FILED_ATTACK = 19;
	/// <summary>
	/// FILED_ATTACK is used with its name exactly as spelled here; any reference to it elsewhere
	/// must use the same spelling.
	/// </summary>
	public const int FILED_ATTACK_MASK = 1 << FILED_ATTACK;

	public const int PLAYER_OBJECT = 21;
	public const int PLAYER_OBJECT_MASK = 1 << PLAYER_OBJECT;
	
	public const int ENEMY_OBJECT = 22;
	public const int ENEMY_OBJECT_MASK = 1 << ENEMY_OBJECT;

	public const int UNIT_WALK = 23;
	public const int UNIT_WALK_MASK = 1 << UNIT_WALK;

	public const int SKILL_BACKGROUND = 24;
	public const int SKILL_BACKGROUND_MASK = 1 << SKILL_BACKGROUND;

	public const int DROP_UNIT = 30;
	public const int DROP_UNIT_MASK = 1 << DROP_UNIT;

	public const int FADE = 31;
	/// <summary>
	/// 1 &lt;&lt; 31 sets the sign bit of an int, so FADE_MASK equals -2147483648. Test it with
	/// bitwise AND, not with greater-than or less-than comparisons.
	/// </summary>
	public const int FADE_MASK = 1 << FADE;

	/// <summary>
	/// NavMeshAgent：エリアの通常の歩行可能area（デフォルト）
	/// </summary>
	public const int NAVMESH_DEFAULT = 0;
	/// <summary>
	/// Area indices from here on number NavMesh areas, not layers. Their masks serve as area masks,
	/// for example NAVMESH_DEFAULT_MASK | NAVMESH_JUMP_MASK = 1 + 4 = 5.
	/// </summary>
	public const int NAVMESH_DEFAULT_MASK = 1 << NAVMESH_DEFAULT;

	/// <summary>
	/// NavMeshAgent：エリアの歩行不可能area（壁など）
	/// </summary>
	public const int NAVMESH_NOTWALKABLE = 1;
	public const int NAVMESH_NOTWALKABLE_MASK = 1 << NAVMESH_NOTWALKABLE;

	/// <summary>
	/// NavMeshAgent：エリアの障害物飛び越え移動時area
	/// </summary>
	public const int NAVMESH_JUMP = 2;
	public const int NAVMESH_JUMP_MASK = 1 << NAVMESH_JUMP;

	/// <summary>
	/// NavMeshAgent：エリア平地（Min->0.1,Max->2.0）
	/// </summary>
	public const int NAVMESH_PLAIN = 3;
    public const int NAVMESH_PLAIN_MASK = 1 << NAVMESH_PLAIN;
	
	/// <summary>
	/// NavMeshAgent：エリア荒地（Min->0.2,Max->3.0）
	/// </summary>
	public const int NAVMESH_WASTELAND = 4;
    public const int NAVMESH_WASTELAND_MASK = 1 << NAVMESH_WASTELAND;
	
	/// <summary>
	/// NavMeshAgent：エリア砂漠（Min->0.2,Max->3.0）
	/// </summary>
	public const int NAVMESH_DESERT = 5;
    public const int NAVMESH_DESERT_MASK = 1 << NAVMESH_DESERT;
	
	/// <summary>
	/// NavMeshAgent：エリア沼（Min->0.3,Max->3.0）
	/// </summary>
	public const int NAVMESH_WATER = 6;
    public const int NAVMESH_WATER_MASK = 1 << NAVMESH_WATER;
	
	/// <summary>
	/// NavMeshAgent：エリア茂み（Min->0.5,Max->4.0）
	/// </summary>
	public const int NAVMESH_BUSH = 7;
    public const int NAVMESH_BUSH_MASK = 1 << NAVMESH_BUSH;
	
	/// <summary>
	/// NavMeshAgent：エリア空中（NavMeshAgent不可）
	/// </summary>
	public const int NAVMESH_AIR = 8;
    /// <summary>
    /// NAVMESH_AIR is 8, so its mask is 256.
    /// </summary>
    public const int NAVMESH_AIR_MASK = 1 << NAVMESH_AIR;
}
