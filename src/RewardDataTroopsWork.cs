/*
 * Pairs a request name with the list of rewards under it.
 */
using System.Collections.Generic;

public class RewardDataTroopsWork
{
	public string requestname;
	public List<Reward> reward;
}
