/*
 * Vector extension methods for Manhattan distance and for moving between a 2D vector and the x/z
 * plane of a 3D one, where Vector2.y maps to z and the 3D height is dropped or set to 0.
 */
using UnityEngine;

/// <summary>
/// Vector3 直接使用 X Y Z 存取 就好不需要用下列這幾個方法
/// </summary>
public static class Extensions {

	#region Vector2 to Vector2
	public static float Manhattan(this Vector2 v, Vector2 t) {
		return Algorithm.Abs(v.x - t.x) + Algorithm.Abs(v.y - t.y);
	}
	public static float Manhattan(this Vector2 v) {
		return Algorithm.Abs(v.x) + Algorithm.Abs(v.y);
	}
	#endregion

	#region Vector2 to Vector3
	public static Vector2 ToVector2xz(this Vector3 v) {
		return new Vector2(v.x, v.z);
	}
	/// <summary>
	/// Squared length on the ground plane only, ignoring y, with no square root.
	/// </summary>
	public static float Vector2xzSqrMagnitude(this Vector3 v) {
		return v.x * v.x + v.z * v.z;
	}
	public static float Vector2xzManhattan(this Vector3 v, Vector3 t) {
		return Algorithm.Abs(v.x - t.x) + Algorithm.Abs(v.z - t.z);
	}
	#endregion


	#region Vector3 to Vector2
	public static Vector3 ToVector3xz(this Vector2 v) {
		return new Vector3(v.x, 0, v.y);
	}
	#endregion


	#region Vector3 to Vector3

	public static Vector3 GetBezier(Vector3 start, Vector3 mid, Vector3 end, float perc) {
		return Vector3.Lerp(Vector3.Lerp(start, mid, perc), Vector3.Lerp(mid, end, perc), perc);
	}

	#endregion
}
