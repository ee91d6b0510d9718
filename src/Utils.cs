/*
 * Static helpers for curves, screen-to-world picking, rounding, interpolation, easing and small
 * Unity wrappers. None keep state: each returns a value from its arguments, except AddEvent and
 * SetActive, which change the objects passed in, and Swap, which exchanges two references.
 */
using UnityEngine;

public static class Utils {
    public static Vector3 GetBezier(Vector3 startPos, Vector3 midPos, Vector3 endPos, float perc) {
        // Quadratic Bezier from nested lerps; Vector3.Lerp clamps perc to 0..1, so the ends are
        // exactly startPos and endPos.
        return Vector3.Lerp(Vector3.Lerp(startPos, midPos, perc), Vector3.Lerp(midPos, endPos, perc), perc);
    }

    public static Vector3 ScreenToWorldPoint(Vector2 touchPos, Vector3 inNormal, Vector3 point, Camera camera) {
        return ScreenToWorldPoint(touchPos, new Plane(inNormal, point), camera);
    }

    public static Vector3 ScreenToWorldPoint(Vector2 touchPos, Plane plane, Camera camera) {
        Ray ray = camera.ScreenPointToRay(touchPos);
        Vector3 hitPos = Vector3.zero;
        float dist = 0.0f;
        // If the ray does not hit the plane the result is Vector3.zero.
        if (plane.Raycast(ray, out dist)) {
            hitPos = ray.GetPoint(dist);
        }
        return hitPos;
    }

    public static Vector3 ScreenToWorldPoint(Vector2 touchPos, Vector3 inNormal, Vector3 point, Camera camera, out float distance) {
        return ScreenToWorldPoint(touchPos, new Plane(inNormal, point), camera, out distance);
    }

    public static Vector3 ScreenToWorldPoint(Vector2 touchPos, Plane plane, Camera camera, out float distance) {
        Ray ray = camera.ScreenPointToRay(touchPos);
        Vector3 hitPos = Vector3.zero;
        distance = 0.0f;
        if (plane.Raycast(ray, out distance)) {
            hitPos = ray.GetPoint(distance);
        }
        return hitPos;
    }

    public static Vector3 ScreenToWorldPoint(Vector2 touchPos, Vector3 point, Camera camera) {
        // Uses the view depth of point (its viewport z) as the screen depth.
        float dis = camera.WorldToViewportPoint(point).z;
        Vector3 touch = touchPos;
        touch.z = dis;
        touch = camera.ScreenToWorldPoint(touch);
        return touch;
    }

    public static Vector3 ScreenToWorldPoint(Vector2 touchPos, Vector3 point, Camera camera, out float distance) {
        // Same as the overload above, also handing back the depth it used.
        distance = camera.WorldToViewportPoint(point).z;
        Vector3 touch = touchPos;
        touch.z = distance;
        touch = camera.ScreenToWorldPoint(touch);
        return touch;
    }

    public static float Get2Decimal(float val) {
        // e.g. 3.14159 becomes 314.159, rounds to 314, and returns 3.14, still a float.
        return Mathf.Round(val * 100.0f) / 100.0f;
    }

    public static float Get3Decimal(float val) {
        return Mathf.Round(val * 1000.0f) / 1000.0f;
    }

    /// <summary>
    /// Adds the event.
    /// </summary>
    /// <param name="mAnim">m anim.</param>
    /// <param name="clipName">Clip name.</param>
    /// <param name="funcName">Function name.</param>
    /// <param name="time">Time relative to animation length.</param>
    public static void AddEvent(Animation mAnim, string clipName, string funcName, float time) {
        AnimationEvent evt;
        evt = new AnimationEvent();
        evt.functionName = funcName;
        // time is stored on the event unchanged; clipName must name a clip on mAnim, since
        // GetClip's result is used without a null check.
        evt.time = time;
        AnimationClip clip = mAnim.GetClip(clipName);
        clip.AddEvent(evt);
    }

    public static float Linear(float x0, float x1, float x, float y0, float y1) {
        // Outside [x0, x1] the result is y0 or y1; inside it lies on the line through (x0, y0) and
        // (x1, y1): x0 0, x1 10, y0 0, y1 100 and x 4 give 40.
        if (x > x1) {
            return y1;
        } else if (x < x0) {
            return y0;
        }
        float k = (y1 - y0) / (x1 - x0);
        float b = -k * x0 + y0;
        return k * x + b;
    }

    public static float ClampAngle(float angle) {
        // Only subtracts: 370 becomes 10 and 540 becomes 180, while values below -180 come back
        // unchanged.
        for(; angle > 180.0f; angle -= 360.0f);
        return angle;
    }

    public static float GetRatio01(float begin, float end, float ratio) {
        float distance = Mathf.Abs(end - begin);
        // e.g. begin 2, end 6 and ratio 3 give 0.25, clamped to 0..1.
        return Mathf.Clamp01((ratio - begin) / distance);
    }

    public static void SetActive(GameObject go, bool state) {
        go.SetActive(state);
    }

    public static bool GetActive(GameObject go) {
        // activeInHierarchy is false when any parent is inactive, even if go itself is active.
        return go.activeInHierarchy;
    }

    public static float EaseIn(float val, bool isSteeperCurve = false) {
        // Maps 0..1 onto 0..1 with a slow start; the steeper option squares the result.
        val = 1.0f - Mathf.Cos(Mathf.PI * 0.5f * val);
        if (isSteeperCurve) {
            val *= val;
        }
        return val;
    }

    public static float EaseOut(float val, bool isSteeperCurve = false) {
        // Fast start; the steeper form is 1 - (1 - s)².
        val = Mathf.Sin(Mathf.PI * 0.5f * val);
        if (isSteeperCurve) {
            val = 1.0f - val;
            val = 1.0f - val * val;
		}
        return val;
    }

    public static float EaseInOut(float val, bool isSteeperCurve = false) {
        const float PiMul2 = Mathf.PI * 2.0f;
        // Subtracting sin(2πv)/(2π) keeps 0, 0.5 and 1 in place and flattens both ends; the
        // steeper form applies an ease-out shape to each half around 0.5.
        val -= Mathf.Sin(val * PiMul2) / PiMul2;
		if (isSteeperCurve) {
            val = val * 2.0f - 1.0f;
            float sign = Mathf.Sign(val);
            val = 1.0f - Mathf.Abs(val);
            val = 1.0f - val * val;
            val = sign * val * 0.5f + 0.5f;
        }
        return val;
    }

    public static float BounceIn(float val) {
        return BounceLogic(val);
    }

    public static float BounceOut(float val) {
        // Feeding 1 - val makes the curve run from about 1 at val 0 down to 0 at val 1.
        return BounceLogic(1 - val);
    }

    private static float BounceLogic(float val) {
        // Four parabola pieces: val 0 gives 0 and val 1 gives 1, and the later pieces sit on 0.75,
        // 0.9375 and 0.984375, so each bounce is smaller.
        if (val < 0.363636f) {
            val = 7.5685f * val * val;
        } else if (val < 0.727272f) {
            const float TempNum = 7.5625f;
            float tempVal = val - 0.545454f;
            val = TempNum * tempVal * tempVal + 0.75f;
        } else if (val < 0.90909f) {
            const float TempNum = 7.5625f;
            float tempVal = val - 0.818181f;
            val = TempNum * tempVal * tempVal + 0.9375f;
        } else {
            const float TempNum = 7.5625f;
            float tempVal = val - 0.9545454f;
            val = TempNum * tempVal * tempVal + 0.984375f;
        }       
        return val;
    }
    
    public static float easeOutCirc(float start, float end, float value)
    {
		// value runs 0..1: 0 gives start and 1 gives end, with the steepest change at the
		// beginning.
		value--;
		end -= start;
		return end * Mathf.Sqrt(1 - value * value) + start;
	}
    
    public static float easeOutCubic(float start, float end, float value)
    {
		// Cubic form of the same mapping: value 0.5 gives start + 0.875 × (end - start).
		value--;
		end -= start;
		return end * (value * value * value + 1) + start;
	}

    public static void Swap<T>(ref T a, ref T b) {
        T c = a;
        a = b;
        b = c;
    }
}
