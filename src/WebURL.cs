/// <summary>
/// Holds the web pages the game links to as public constants, along with a few display titles for
/// help topics. Most gacha, event and news pages share one info view and differ only in their uid
/// query value, while help pages sit under a separate help path. Because each value is const, it is
/// copied into the code that uses it at compile time, so a change takes effect only after that code
/// is rebuilt.
/// </summary>
public class WebURL
{
	// ------------------------------------------
    // 公式ページ
	// ------------------------------------------

    /// <summary>
    /// シリアルコード入力ページ
    /// </summary>
    public const string SerialCodeURL           = "http://203.0.113.10/index.php/web_page/show?id=3";

    /// <summary>
    /// 公式サイト
    /// </summary>
    public const string OfficialSiteURL         = "http://game-portal.example/";

    /// <summary>
    /// ガチャ：期間限定ページ
    /// </summary>
    public const string Gacha_Limited           = "http://www.game-portal.example/ingame/info/view.aspx?uid=2";

    /// <summary>
    /// ガチャ：プレミアムガチャページ
    /// </summary>
    public const string Gacha_Premium           = "http://www.game-portal.example/ingame/info/view.aspx?uid=3";

    /// <summary>
    /// ガチャ：ガチャページ
    /// </summary>
    public const string Gacha_Ticket            = "http://www.game-portal.example/ingame/info/view.aspx?uid=4";

    /// <summary>
    /// ガチャ：リスペクトガチャページ
    /// </summary>
    public const string Gacha_Respect           = "http://www.game-portal.example/ingame/info/view.aspx?uid=5";

    /// <summary>
    /// イベント：ルール１
    /// </summary>
    public const string EventRules_Page1        = "http://www.game-portal.example/ingame/info/view.aspx?uid=6";

    /// <summary>
    /// イベント：ルール２
    /// </summary>
    public const string EventRules_Page2        = "http://www.game-portal.example/ingame/info/view.aspx?uid=7";

    /// <summary>
    /// イベント：ルール３
    /// </summary>
    public const string EventRules_Page3        = "http://www.game-portal.example/ingame/info/view.aspx?uid=8";

    /// <summary>
    /// イベント：ルール４
    /// </summary>
    public const string EventRules_Page4        = "http://www.game-portal.example/ingame/info/view.aspx?uid=9";

    /// <summary>
    /// イベント：終了時ランキング報酬１
    /// </summary>
    public const string EventEnded_Page1        = "http://www.game-portal.example/ingame/info/view.aspx?uid=10";

    /// <summary>
    /// イベント：終了時ランキング報酬２
    /// </summary>
    public const string EventEnded_Page2        = "http://www.game-portal.example/ingame/info/view.aspx?uid=11";

    /// <summary>
    /// イベント：終了時ランキング報酬３
    /// </summary>
    public const string EventEnded_Page3        = "http://www.game-portal.example/ingame/info/view.aspx?uid=12";

    /// <summary>
    /// イベント：終了時ランキング報酬４
    /// </summary>
    public const string EventEnded_Page4        = "http://www.game-portal.example/ingame/info/view.aspx?uid=13";

    /// <summary>
    /// お知らせ
    /// </summary>
    public const string NewsURL                 = "http://www.game-portal.example/ingame/info/index.aspx?page=1&category=all";

    /// <summary>
    /// 利用規約著作権
    /// </summary>
    public const string TermsAndCopyright       = "http://www.game-portal.example/ingame/agreement/";

    /// <summary>
    /// 特定商取引法（有料アイテム販売に関する文章）
    /// </summary>
    public const string SettlementURL           = "http://www.game-portal.example/ingame/settlement/";

    /// <summary>
    /// サポート
    /// </summary>
    public const string SupportURL              = "http://www.game-portal.example/ingame/support/";

    /// <summary>
    /// ヘルプ
    /// </summary>
	public const string HelpURL                 = "http://www.game-portal.example/ingame/help/";
	/// <summary>
	/// From here, help topics point to numbered pages under the help path, one page per game
	/// feature.
	/// </summary>
	public const string HowtoParty              = "http://www.game-portal.example/ingame/help/001.aspx";
	public const string HowtoEquipment          = "http://www.game-portal.example/ingame/help/002.aspx";
    /// <summary>
    /// Title constants hold heading text rather than a page; each sits just before the page
    /// constant for the same topic, and only some topics have one.
    /// </summary>
    public const string HowtoStrengthenTitle    = "強化について";
	public const string HowtoStrengthen         = "http://www.game-portal.example/ingame/help/003.aspx";
	public const string HowtoFriend             = "http://www.game-portal.example/ingame/help/004.aspx";
	public const string HowtoTroops             = "http://www.game-portal.example/ingame/help/005.aspx";
	public const string HowtoCloakroom          = "http://www.game-portal.example/ingame/help/006.aspx";
    public const string HowtoEvolutionTitle     = "進化について";
	public const string HowtoEvolution          = "http://www.game-portal.example/ingame/help/007.aspx";
    /// <summary>
    /// TOP画面ピックアップについて
    /// </summary>
	public const string PickUpNewsURL           = "http://www.game-portal.example/ingame/info/view.aspx?uid=101";
    /// <summary>
    /// アリーナピックアップについて
    /// </summary>
    public const string ArenaHelpURL            = "http://www.game-portal.example/ingame/help/pvp.aspx";
    /// <summary>
    /// Each topic from here pairs a Title constant with its page constant; only the auto-work page
    /// has a URL suffix in its name.
    /// </summary>
    public const string HowtoAutoWorkTitle      = "騎士団運営について";
    public const string HowtoAutoWorkURL        = "http://www.game-portal.example/ingame/help/009.aspx";
    public const string HowtoEnhanceEquipTitle  = "装備強化について";
    public const string HowtoEnhanceEquip       = "http://www.game-portal.example/ingame/help/010.aspx";
    public const string HowtoItemExchangeTitle  = "アイテム交換について";
    public const string HowtoItemExchange       = "http://www.game-portal.example/ingame/help/011.aspx";
    public const string HowtoTroopsSkillTitle   = "部隊スキルについて";
    public const string HowtoTroopsSkill        = "http://www.game-portal.example/ingame/help/012.aspx";
    public const string HowtoBuildUpUnitTitle   = "兵員強化について";
    /// <summary>
    /// None of these constants contain the timestamp placeholder that WebViewManager's OpenURL
    /// replaces.
    /// </summary>
    public const string HowtoBuildUpUnit        = "http://www.game-portal.example/ingame/help/013.aspx";
}
