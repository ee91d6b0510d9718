/*
 * Shows frames per second on a UILabel on the same object, averaged over about one second of real
 * time.
 */
using UnityEngine;

public class FrameRate : MonoBehaviour {
	int frame;
	float prevTime,nextTime,curTime;
	float fps;
	float interval = 1;
	UILabel label;

	// Use this for initialization
	void Start() {
		label = this.GetComponent<UILabel>();
		frame = 0;
		prevTime = Time.realtimeSinceStartup;
		nextTime = prevTime+interval;
	}

	// Update is called once per frame
	void Update() {
		frame++;
		if(Time.realtimeSinceStartup >= nextTime) {
			curTime = Time.realtimeSinceStartup;
			// Frames counted over elapsed real time, e.g. 58 frames in 1.02 seconds gives about
			// 56.9.
			fps = frame / (curTime - prevTime);
			frame = 0;
			prevTime = curTime;
			nextTime = prevTime+interval;
			UpdateUI();
		}
	}
	void UpdateUI() {
		label.text = "FPS:" + string.Format("{0:N1}", fps);
	}
}
