/// <summary>
/// Holds one party skill's level, maximum level, title, message and type, all set by the
/// constructor.
/// </summary>
public class PartySkillData
{
	public int			level;
	public int			maxlevel;
	public string		title;
	public string		message;
	public PartySkillType skilltype;

	public PartySkillData( int lv, int mlv, string ttl, string msg, PartySkillType nSkilltype )
	{
		level		= lv;
		maxlevel	= mlv;
		title		= ttl;
		message		= msg;
		skilltype	= nSkilltype;
	}
}
