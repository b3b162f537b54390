/*
 * Header that shows the player's name and a formatted user code, and opens the quest object on
 * request.
 */
using UnityEngine;

	/// <summary>
	/// ドロワー内のコントローラー
	/// </summary>
public class HeaderController : MonoBehaviour {

	public UILabel m_Caption;
	public UILabel m_ID;
	public GameObject quest;
	
	public HeaderController()
	{
	}
	
	
	public void OnQuestButtonClicked()
	{
		quest.SetActive(true);
	}	
	
    void Start()
    {
        long value = Player.cuid;

        // Splits cuid into its last four digits, the three before them and the three before those,
        // printed most significant group first. Example: 1234567890123 gives "456-789-0123", and
        // any higher digits are dropped.
        long suffix = (value % 10000);
        value /= 10000;
        long control_number = (value % 1000);
        value /= 1000;
        long check_code = (value % 1000);

        m_Caption.text = Player.name;
        m_ID.text = "user_code: " + check_code.ToString("D3") + "-" + control_number.ToString("D3") + "-" + suffix.ToString("D4");
    }
}
