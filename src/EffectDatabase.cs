/*
 * Holds a list of effect prefabs with IDs, loaded from an asset bundle into a static instance.
 * Initialize loads it only while that instance is unset, then runs onComplete after the load, or
 * at once when it is already loaded.
 */
using UnityEngine;
using System;

public class EffectDatabase : ScriptableObject {
	[Serializable]
	public class Effect {
		public int id;
		public string desc;
		public GameObject effectPrefab;
	}
	public Effect[] effect;
	static public EffectDatabase instance { get; private set; }
	static public void Initialize(Action onComplete) {
		if (instance == null) {
			AssetBundleController.instance.LoadAsset("EffectDatabase", true, (o) => {
				instance = o as EffectDatabase;
				if (onComplete != null) {
					onComplete();
				}
				return null;
			}, null);
		} else {
			if (onComplete != null) {
				onComplete();
			}
		}
	}
}
