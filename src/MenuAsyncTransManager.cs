/*
 * Requests the notice board text from the server when online and either forced or allowed by the
 * saved last-update check, showing the connecting indicator until a reply or error arrives.
 */
using static JsonRpc;

public class MenuAsyncTransManager {

	/// <summary>
	/// Minutes passed to the last-update check that decides whether an unforced call may request
	/// again.
	/// </summary>
	public static int NoticeBoardLastupdateMinutes = 3;
	public static void UpdateElectricNoticeBoard(bool isCompulsion = false)
	{
		if (!MenuNetworkManager.CheckOnline) {
			return;
		}

		if (!isCompulsion && !TempSavaDataManager.CheckNoticeBoardLastupdate(NoticeBoardLastupdateMinutes)) {
			return;
		}

		WaitingAnimation.instance.SetConnecting (true);

		// Handlers are created once and cached in static fields; a null response still clears the
		// indicator but does not save the update time.
		if (onNoticeBoard == null) {
			onNoticeBoard = delegate(Notice_boardRes res) {
				if (res != null) {
					MenuGameData.GetInstance ().InitElectricNoticeBoard (res.message);
					TempSavaDataManager.SaveNoticeBoardLastupdate ();
				}
				WaitingAnimation.instance.SetConnecting (false);
			};
		}
		if (onErrorCode == null) {
			onErrorCode = delegate(int error_code) {
				WaitingAnimation.instance.SetConnecting (false);
			};
		}
		Player.Notice_board (onNoticeBoard, onErrorCode);

	}
	private static OnNotice_board onNoticeBoard;
	private static OnErrorCode onErrorCode;
}
