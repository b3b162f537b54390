/*
 * Shows up to five party skill sections from a server response in a single, lazily created popup.
 * instance builds the popup from a Resources prefab. Open and Close run the base animations, and
 * SetPartySkill fills each section's title, level and message. When the close fade ends,
 * OnEndFadeOut destroys the object and clears the static reference, so IsOpend turns false and the
 * next access creates a new dialog.
 */
using UnityEngine;

/// <summary>
/// TroopsSkillダイアログ
/// </summary>
public class TroopsSkillDialog : PopupDialogBase {


    [SerializeField]
    private UIScrollView _UIScrollView;
    

    #region module value




    private int _Growth_Level;

    private int _Bargain_Level;

    private int _Capacity_Level;

    private int _Action_Level;

    private int _Leader_Level;


    #endregion




    #region view

    [SerializeField]
    private GameObject _GrowthParent;
    [SerializeField]
    private UILabel _GrowthTitleLabel;
    [SerializeField]
    private UILabel _GrowthLevelLabel;
    [SerializeField]
    private UILabel _GrowthCommentLabel;

    [SerializeField]
    private GameObject _BargainParent;
    [SerializeField]
    private UILabel _BargainTitleLabel;
    [SerializeField]
    private UILabel _BargainLevelLabel;
    [SerializeField]
    private UILabel _BargainCommentLabel;

    [SerializeField]
    private GameObject _LeaderParent;
    [SerializeField]
    private UILabel _LeaderTitleLabel;
    [SerializeField]
    private UILabel _LeaderLevelLabel;
    [SerializeField]
    private UILabel _LeaderCommentLabel;

    [SerializeField]
    private GameObject _CapacityParent;
    [SerializeField]
    private UILabel _CapacityTitleLabel;
    [SerializeField]
    private UILabel _CapacityLevelLabel;
    [SerializeField]
    private UILabel _CapacityCommentLabel;

    [SerializeField]
    private GameObject _ActionParent;
    [SerializeField]
    private UILabel _ActionTitleLabel;
    [SerializeField]
    private UILabel _ActionLevelLabel;
    [SerializeField]
    private UILabel _ActionCommentLabel;


    #endregion



    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Raises the end fade out event.
    /// </summary>
    protected override void OnEndFadeOut() {
        base.OnEndFadeOut();
        // Runs after the base sends the closing message and deactivates the object.
        ReleaseInstance();
    }

    //--------------------------------------------------
    

    /// <summary>
    /// 生成
    /// </summary>
    public static TroopsSkillDialog CreateInstance(string prefabName)
    {
        // Reached from the getter only when no instance exists.
        _Instance = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
        return  _Instance.GetComponent<TroopsSkillDialog>();
    }

    private static string PrefabName = "Prefabs/TroopsSkillDialog";
    public static TroopsSkillDialog instance{
        // Any access creates the dialog when none exists; IsOpend checks for an instance without
        // creating one.
        get{ return (_Instance == null) ? CreateInstance(PrefabName) : _Instance.GetComponent<TroopsSkillDialog>(); }
    }

    private static GameObject _Instance = null;
    private static void ReleaseInstance()
    {
        if(_Instance != null){
            GameObject.Destroy(_Instance);
            _Instance=null;
        }
    }

    /// <summary>
    /// オープン中かどうか
    /// </summary>
    /// <returns></returns>
    public static bool IsOpend(){
        // True as soon as an instance exists, even before Open or during the close fade; false
        // only after it is destroyed.
        if(_Instance == null) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// オープン
    /// </summary>
    public void Open()
    {
        // The dialog is marked open only once the fade finishes; a Close before then does nothing.
        BeginOpen();
    }

    /// <summary>
    /// クローズ
    /// </summary>
    public void Close()
    {
        BeginClose();
    }

    public void SetPartySkill(JsonRpc.PartySkillRes res){

        // A level of 0 hides the section; otherwise the level shows as current over max, so 3 and
        // 10 give "Level: 3 / 10". Each of the five sections follows this rule.
        if(res.growth_level != 0){
            _GrowthParent.SetActive(true);
            _GrowthTitleLabel.text = res.growth_title;
            _GrowthLevelLabel.text = "Level: " + res.growth_level + " / " + res.growth_maxlevel;
            _GrowthCommentLabel.text = res.growth_message;
        }else{
            _GrowthParent.SetActive(false);
        }

        if(res.bargain_level != 0){
            _BargainParent.SetActive(true);
            _BargainTitleLabel.text = res.bargain_title;
            _BargainLevelLabel.text = "Level: " + res.bargain_level + " / " + res.bargain_maxlevel;
            _BargainCommentLabel.text = res.bargain_message;
        }else{
            _BargainParent.SetActive(false);
        }

        if(res.leader_level != 0){
            _LeaderParent.SetActive(true);
            _LeaderTitleLabel.text = res.leader_title;
            _LeaderLevelLabel.text = "Level: " + res.leader_level + " / " + res.leader_maxlevel;
            _LeaderCommentLabel.text = res.leader_message;
        }else{
            _LeaderParent.SetActive(false);
        }

        if(res.capacity_level != 0){
            _CapacityParent.SetActive(true);
            _CapacityTitleLabel.text = res.capacity_title;
            _CapacityLevelLabel.text = "Level: " + res.capacity_level + " / " + res.capacity_maxlevel;
            _CapacityCommentLabel.text = res.capacity_message;
        }else{
            _CapacityParent.SetActive(false);
        }

        if(res.action_level != 0){
            _ActionParent.SetActive(true);
            _ActionTitleLabel.text = res.action_title;
            _ActionLevelLabel.text = "Level: " + res.action_level + " / " + res.action_maxlevel;
            _ActionCommentLabel.text = res.action_message;
        }else{
            _ActionParent.SetActive(false);
        }

        // Refreshes the scroll view after sections have changed visibility.
        _UIScrollView.OnScrollBar();
    }
	

}
