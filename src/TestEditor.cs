/*
 * Runs in edit mode too, once until isInit is set, giving each child a background, a 1-based
 * number label and an FT offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TestEditor : MonoBehaviour {
  public Texture[] tex;
  public bool isInit;

  Transform tmp;

  void Update() {
    if (!isInit) {
      for (int i = 0; i < transform.childCount; i++) {
        tmp = transform.GetChild(i);
        // Child 7 reuses tex[0], so tex needs six entries.
        tmp.Find("BG").GetComponent<UITexture>().mainTexture = tex[i % 6];
        tmp.Find("STBG").Find("ST1").GetComponent<UILabel>().text = string.Empty + (i + 1);
        tmp.Find("FT").localPosition = new Vector3(0, 6, 0);
      }
      isInit = true;
    }
  }
}
