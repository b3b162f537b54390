// Stand-in for the Velnelin ad SDK (banner and offer wall): no ad network here, so no banner space and no offers.
using UnityEngine;

public static class VelnelinHandler
{
	public static void OpenBanner(float x, int y)
	{
		Debug.Log("Velnelin: OpenBanner " + x + "," + y);
	}

	public static void CloseBanner()
	{
	}

	public static Vector2 GetBannerSize()
	{
		return Vector2.zero;
	}

	public static void RegistUserID(string userId)
	{
	}

	public static bool NowOnline()
	{
		return false;
	}

	public static void Delete()
	{
	}

	public static bool GetOfferFlag()
	{
		return false;
	}

	public static void OpenOffer()
	{
		Debug.Log("Velnelin: OpenOffer");
	}
}
