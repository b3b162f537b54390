/*
 * Holds the icon-frame textures: backgrounds for units, weapons, avatars and items, range, rarity
 * and option marks with their scales and offsets, and frame decorations. It is reached through a
 * static instance that is set when the asset is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIIconFrameMaster : ScriptableObject {
  public static UIIconFrameMaster instance {
    get;
    private set;
  }

  /// <summary>
  /// The most recently enabled asset becomes instance, and instance stays null until one has been
  /// enabled.
  /// </summary>
  void OnEnable() {
    UIIconFrameMaster.instance = this;
  }

  public Texture2D Blank;

  // 背景、武器、アバターの順
  public List<Texture2D> UnitBackgrounds   = new List<Texture2D>();
  public List<Texture2D> WeaponBackgrounds = new List<Texture2D>();
  public List<Texture2D> AvatarBackgrounds = new List<Texture2D>();
  public List<Texture2D> ItemBackgrounds   = new List<Texture2D>();

  public List<Texture2D> RangeMarks        = new List<Texture2D>();
  public List<Vector2>   RangeMarkScales   = new List<Vector2>();
  public List<Vector2>   RangeMarkOffsets  = new List<Vector2>();
  public List<Texture2D> RarityMarks       = new List<Texture2D>();
  public List<Vector2>   RarityMarkScales  = new List<Vector2>();
  public List<Vector2>   RarityMarkOffsets = new List<Vector2>();
  public List<Texture2D> OptionMarks       = new List<Texture2D>();
  public List<Vector2>   OptionMarkScales  = new List<Vector2>();
  public List<Vector2>   OptionMarkOffsets = new List<Vector2>();

  // バトル形式ごとの、リボンやら平方がの装飾部分
  public List<Texture2D> Frames = new List<Texture2D>();
}
