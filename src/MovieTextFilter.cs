/*
 * Replaces each "<pcname>" tag with the signed-in user's name, otherwise the login start name;
 * otherwise the text is returned unchanged.
 */
using UnityEngine;

public class MovieTextFilter
{
	public static string PreFilter(string text)
	{
        if ( Player.user != null)
        {
            text = text.Replace("<pcname>", Player.user.name);
        }
        else if ( !string.IsNullOrEmpty(LoginController.startName))
        {
            text = text.Replace("<pcname>", LoginController.startName);
        }

        return text;
	}
}
