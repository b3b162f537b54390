/*
 * Fixed version strings, held as separate iOS and Android pairs, all compile-time constants.
 */
using UnityEngine;


public class ApplicationConst
{
    //アプリバージョン

    public const string IOS_VERSION = "1.0.0";
    public const string ANDROID_VERSION = "1.0.0";

    public const string CLIENT_IOS_VERSION = "1.0.0";
    public const string CLIENT_ANDROID_VERSION = "1.0.0";
}
