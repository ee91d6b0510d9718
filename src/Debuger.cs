/*
 * Wraps Unity's Debug log and draw calls behind the shared static EnableLog switch, which starts
 * false, so nothing is logged or drawn until a caller sets it true; the single-argument overloads
 * pass a null context.
 */
using UnityEngine;

public class Debuger {
	public static bool EnableLog = false;

	public static void Log(object message) {
		Log(message, null);
	}
	public static void Log(object message, UnityEngine.Object context) {
		if(EnableLog) {
			UnityEngine.Debug.Log(message, context);
		}

	}
	public static void LogError(object message) {
		LogError(message, null);
	}
	public static void LogError(object message, UnityEngine.Object context) {
		if(EnableLog) {
			UnityEngine.Debug.LogError(message, context);
		}
	}

	public static void LogWarning(object message) {
		LogWarning(message, null);
	}

	public static void LogWarning(object message, UnityEngine.Object context) {
		if(EnableLog) {
			UnityEngine.Debug.LogWarning(message, context);
		}
	}




	public static void DrawLine(Vector3 start, Vector3 end) {

		if(EnableLog) {
			UnityEngine.Debug.DrawLine(start, end);
		}
	}

	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.0f) {

		if(EnableLog) {
			UnityEngine.Debug.DrawLine(start, end, color, duration);
		}
	}

	/// <summary>
	/// Debug.DrawRay takes its second Vector3 as the ray's direction and length, not as an end
	/// point.
	/// </summary>
	public static void DrawRay(Vector3 start, Vector3 end, Color color, float duration = 0.0f, bool depthTest = true) {
		if(EnableLog) {
			UnityEngine.Debug.DrawRay(start, end, color, duration, depthTest);
		}
	}
}
