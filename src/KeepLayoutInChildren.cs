/*
 * Records each direct child's local position once in Awake and restores those positions whenever
 * the object is enabled again.
 */
using UnityEngine;

public class KeepLayoutInChildren : MonoBehaviour
{
    private Transform[] childrenTrans;
    private Vector3[] childrenLocalPos;
    private int childCount;
    private bool isInit = false;

    void Awake()
    {
        Init();
    }

    void OnEnable()
    {
        if (isInit)
        {
            ResetChild();
        }
    }

    private void Init()
    {
        if (isInit) return;
        isInit = true;
        // Only the children present at Awake are recorded; children added later are never
        // restored.
        childCount = transform.childCount;
        childrenTrans = new Transform[childCount];
        childrenLocalPos = new Vector3[childCount];
        int index = 0;
        for (int i = 0, imax = childCount; i < imax; ++i)
        {
            Transform child = transform.GetChild(i);
            childrenTrans[index] = child;
            childrenLocalPos[index] = child.localPosition;
            index++;
        }
    }

    private void ResetChild()
    {
        for (int i = 0; i < childCount; i++)
        {
            childrenTrans[i].localPosition = childrenLocalPos[i];
        }
    }
}
