// Stand-in for the Melrator platform SDK: MelratorJacket, the platform's own pages (none here, so only logged).
public static class MelratorJacket
{
	public static void RequestNavigateToTop()
	{
		MelratorUtils.Log("RequestNavigateToTop");
	}

	public static void RequestNavigateToMypage()
	{
		MelratorUtils.Log("RequestNavigateToMypage");
	}
}
