/// <summary>
/// Adds pickup data from MstLoginSpecialBonusList to LoginBonusItem. Set stores the id and day,
/// then copies pickup and the special id only when the master has that id. GetNextPickup returns
/// the first master entry with the same special id, a bonus number past this day and pickup 1, or
/// null if there is none.
/// </summary>
public class LoginBonusItem2 : LoginBonusItem
{
	public int Pickup { get { return this.pickup; } }

	public int MstLoginSpecialID { get { return this.mstLoginSpecialID; } }

	public void Set(int _id, int _day)
	{
      	this.id = _id;
		this.day = _day;

		MstLoginSpecialBonusList.Param param = MstLoginSpecialBonusList.instance.Search(this.id);
		if (param != null)
		{
			this.pickup = param.pickup;	
			this.mstLoginSpecialID = param.mstLoginSpecialId;
		}
	}

	public MstLoginSpecialBonusList.Param GetNextPickup()
	{
		foreach (MstLoginSpecialBonusList.Param current in MstLoginSpecialBonusList.instance.list) 
		{
			if (current.mstLoginSpecialId == mstLoginSpecialID && current.loginBonusNum > day && current.pickup == 1) 
			{
				return current;
			}
		}
		return null;
	}

	private int pickup;
	private int mstLoginSpecialID;
}
