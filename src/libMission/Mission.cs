/*
 * Holds the mission clear-state enum, whose only member, Success, equals 1.
 */
namespace libMission {

	/// <summary>ミッション</summary>
	public static class Mission {

		/// <summary>達成状態（MissionList.clear）</summary>
		public enum Clear {
			Success = 1,
		}
	}
}
