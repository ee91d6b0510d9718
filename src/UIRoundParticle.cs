/*
 * Moves this object around the four corners of its parent UIWidget, one edge per 1/speed seconds,
 * in corner order 0, 1, 2, 3 and back to 0.
 */
using UnityEngine;

public class UIRoundParticle : MonoBehaviour {
	public float speed = 1f;
	public int offset = 0;
	private float maxTime = 1f;
	private int current = 1;
	private int previous = 0;
	private int maxNum = 4;
	private float countTime = 0f;

	private Transform mTrans;
	private Vector3[] localCorners = new Vector3[4];

	void Start () {
		if (Performance.IsLowPhone) {
			Destroy(gameObject);
			enabled = false;
			return;
		}
		mTrans = transform;
		localCorners = transform.parent.GetComponent<UIWidget>().localCorners;
		if (offset != 0) {
			// Each corner is pushed outward along both axes; for example, offset 5 moves corner 0
			// by (-5, -5).
			localCorners[0] += offset * new Vector3(-1f, -1f, 0f);
			localCorners[1] += offset * new Vector3(-1f, 1f, 0f);
			localCorners[2] += offset * new Vector3(1f, 1f, 0f);
			localCorners[3] += offset * new Vector3(1f, -1f, 0f);
		}
		ResetData();
	}

	void Update () {
		if (UIManager.Current != UIState.Quit) {
			countTime += Time.deltaTime * speed;
		
			// On the frame where countTime reaches maxTime, the position holds and the next edge
			// starts from 0.
			if (countTime < maxTime) {
				mTrans.localPosition = Vector3.Lerp(localCorners[previous], localCorners[current], countTime);
			} else {
				countTime = 0f;
				previous = current;
				current ++;
				if (current >= maxNum) {
					current = 0;
				}
			}
		}
	}

	public void ResetData () {
		previous = 0;
		current = 1;
		countTime = 0f;
		mTrans.localPosition = localCorners[0];
	}
}
