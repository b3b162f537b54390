/*
 * Holds stage-entry state. InitialUnitList stores a unit list as JSON under the "UnitList"
 * PlayerPrefs key and reads it back. StageLoader keeps static fields for the chosen stage, map
 * order, game info and previous map, plus a singleton where the first instance wins.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class InitialUnitList
{
    [System.Serializable]
    public class InitialUnit
    {
        public int mstUnitId;
        public int level;
    }

    public InitialUnit[] units;


    public static InitialUnitList Load()
    {
        string jsonString = PlayerPrefs.GetString("UnitList");
        InitialUnitList ret = JsonMapper.ToObject<InitialUnitList>(jsonString);
        // A null parse result becomes an empty list, which the default below then fills.
        if (ret == null)
        {
            ret = new InitialUnitList();
        }

        if (ret.units == null)
        {
            // When units is null, it gets ten level-1 entries with unit ID 100001.
            ret.units = new InitialUnit[10];

            for (int i = 0; i < 10; ++i)
            {
                ret.units[i] = new InitialUnit()
                {
                    mstUnitId = 100001,
                    level = 1
                };
            }
        }

        return ret;
    }

    public static void Save(InitialUnitList unitList)
    {
        string jsonString = JsonMapper.ToJson(unitList);
        PlayerPrefs.SetString("UnitList", jsonString);
    }
}

public class StageLoader : MonoBehaviour
{
    public static AutoMoveButton.STATE _AMB_State;
    public static int _PreviousMapID = 0;

    public static StageLoader instance { get; private set; }

    public static MstStage.Param mstStage { get; set; }
    public static int mapOrder { get; set; }
    public static string movieCallback { get; set; }

    public static GameInfo gameInfo { get; set; }

	public static bool enterBattleScene { get; set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }
}
