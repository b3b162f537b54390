/*
 * Holds defense curve coefficients as an asset; each enable makes that asset the static instance,
 * so the last one enabled wins.
 */
using UnityEngine;

public class UnitConfig : ScriptableObject
{
    /// <summary>
    /// 警戒度に応じる防御補正値(補正値 = 警戒度値 ^ 係数)
    /// </summary>
    public float m_DefenseLevelCurveOfGlobal;
    public float m_DefenseLevelCurveOfAvatar;
    public float m_DefenseLevelCurveOfGuardband;
    
    public static UnitConfig instance
    {
        get;
        private set;
    }

    void OnEnable()
    {
        instance = this;
    }
}
