using UnityEngine;

namespace Logging {
	/// <summary>
	/// The project's logger; errors go to the engine's console.
	/// </summary>
	public static class Log {
		public static void error(string message) {
			Debug.LogError(message);
		}
	}
}
