/*
 * Holds the connection settings as static fields: server id, API and asset base addresses, asset
 * folder suffix, transport flags and feature switches. Init clears the addresses and transport
 * flags, and each SetDefaultServer method fills them with one fixed preset. Each disable method
 * ORs the shared inNextServer and inBossFlag switches with the feature's own flag.
 */
using UnityEngine;

public static class ServerAddress
{
    public static string ServerID = "";
	public static string APIServerAddress = "";
	public static string AssetServerAddress = "";
	public static string AssetDirPostfix = "";

	public static bool inNextServer = false;
	public static bool inBossFlag = false;
	public static bool disableCustomerReviewFlag = false;
	public static bool disableCustomerRewardFlag = false;
	public static bool disableFriendInviteFlag = false;
	public static bool disableSerialFlag = false;
	public static bool disableMelratorSnsFlag = false;
    public static bool disableTutorialShortcut = false;
    public static long MaintenanceID = 0;
	public static long ContinueID = 0;
	public static bool ForceHTTP = false;
	public static bool UseMessagePack = false;

	/// <summary>
	/// Either shared switch alone turns this feature off, whatever disableCustomerReviewFlag holds;
	/// the other disable methods follow the same pattern.
	/// </summary>
	public static bool disableCustomerReview()
	{
		return inNextServer || inBossFlag || disableCustomerReviewFlag;
	}
	public static bool disableCustomerReward()
	{
		return inNextServer || inBossFlag || disableCustomerRewardFlag;
	}
	public static bool disableFriendInvite()
	{
		return inNextServer || inBossFlag || disableFriendInviteFlag;
	}
	public static bool disableSerial()
	{
		return inNextServer || inBossFlag || disableSerialFlag;
	}
	public static bool disableMelratorSns()
	{
		return inNextServer || inBossFlag || disableMelratorSnsFlag;
	}

		
    // 現在の接続設定を破棄して新規に初期化する
    public static void Init()
	{
		// Only the connection fields are reset; the feature flags, MaintenanceID and ContinueID
		// keep their values.
		ServerID = "";
		APIServerAddress = "";
		AssetServerAddress = "";
		AssetDirPostfix = "";
		ForceHTTP = false;
		UseMessagePack = false;
	}

	public static void SetDefaultServer1(string dirPostfix)
	{
		ServerID = "server1";
		AssetServerAddress = "http://203.0.113.10/";
		AssetDirPostfix = dirPostfix;

		APIServerAddress = "http://203.0.113.10/index.php/";
		UseMessagePack = true;
		ForceHTTP = true;
	}

	public static void SetDefaultServer2(string dirPostfix)
	{
		ServerID = "server1.5";
		AssetServerAddress = "http://203.0.113.20:10080/integration/";
		AssetDirPostfix = dirPostfix;

		APIServerAddress = "http://203.0.113.30/index.php/";
		UseMessagePack = true;
		ForceHTTP = true;
	}


	public static void SetDefaultServer3(string dirPostfix)
	{
		ServerID = "server2";
		AssetServerAddress = "http://203.0.113.20:10080/";
		AssetDirPostfix = dirPostfix;

		APIServerAddress = "http://203.0.113.40/index.php/";
		UseMessagePack = true;
		ForceHTTP = true;
	}
	
	/// <summary>
	/// This preset takes no folder suffix and is the only one that leaves ForceHTTP off.
	/// </summary>
	public static void SetDefaultServer4()
	{
		ServerID = "server3";
		AssetServerAddress = "http://203.0.113.20:10080/";	// 変更禁止
		AssetDirPostfix = string.Empty;                     // 変更禁止
		APIServerAddress = "http://game-api.example/index.php/";
		UseMessagePack = true;
		ForceHTTP = false;
	}
}
