using UnityEngine;

public class MovieTextFilter
{
	/// <summary>
	/// Only the "&lt;pcname&gt;" placeholder is replaced; the logged-in user's name wins over the
	/// login start name, and text is returned unchanged when neither is available.
	/// </summary>
	public static string PreFilter(string str)
	{
        if ( Player.user != null)
        {
            str = str.Replace("<pcname>", Player.user.name);
        }
        else if ( !string.IsNullOrEmpty(LoginController.startName))
        {
            str = str.Replace("<pcname>", LoginController.startName);
        }

        return str;
	}
}
