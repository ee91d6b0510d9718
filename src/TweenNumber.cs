/*
 * Animates an int from one value to another over maxTime seconds, reporting through HandleNumber,
 * which subclasses override to show it. Update reports at most every 0.2 s and finishes with the
 * exact target followed by onFinished. Play starts a run; ResetState, Init or disabling the
 * component stops it.
 */
using UnityEngine;

/// <summary>
/// TweenNumber play a tween with int type.
/// </summary>
public class TweenNumber : MonoBehaviour {
    public delegate void OnFinished();
    public event OnFinished onFinished;
    private float updateTime;
    private bool isAnim;
    private float countTime;
    private int from;
    private int to;
    private int current;
    protected float deltaUpdateTime = 0.2f;
    protected float maxTime = 1.0f;

    public int Current
    {
        get { return current; }
    }

    //init number
    public virtual void Init(int val)
    {
        ResetState();
        HandleNumber(val);
    }

    //this func will be invoked in Update(), so inherited classes should overwrite this method.
    protected virtual void HandleNumber(int val)
    {
    }

    //play anim with maxTime
    public virtual void Play(int from, int to, float maxTime)
    {
        // maxTime stays changed for later two-argument Play calls.
        this.maxTime = maxTime;
        Play(from, to);
    }

    //play anim with default maxTime
    public virtual void Play(int from, int to)
    {
        // Equal values start nothing and call no handler.
        if (from == to)
        {
            return;
        }
        this.from = from;
        this.to = to;
        countTime = 0.0f;
        updateTime = 0.0f;
        isAnim = true;
    }

    //reset all params before playing, or self's method(OnDisable) both work.
    public void ResetState()
    {
        isAnim = false;
    }

    /// <summary>
    /// Disabling stops the tween, so it does not resume on re-enable and the final value is not
    /// reported.
    /// </summary>
    void OnDisable()
    {
        ResetState();
    }

    void Update()
    {
        if (isAnim)
        {
            countTime += Time.deltaTime;
            updateTime += Time.deltaTime;
            if (countTime < maxTime)
            {
                if (updateTime >= deltaUpdateTime)
                {
                    updateTime = 0.0f;
                    current = GetLocomotorValue(from, to, countTime / maxTime);
                    HandleNumber(current);
                }
            }
            else
            {
                isAnim = false;
                // The last report always uses the exact target, whatever the truncated steps were.
                current = to;
                HandleNumber(current);

                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }
    }

    int GetLocomotorValue(int from, int to, float ratio)
    {
        int result;

        if (ratio <= 0.0f)
        {
            result = from;
        }
        else if (ratio >= 1.0f)
        {
            result = to;
        }
        else
        {
            // The cast truncates toward zero: 0 to 10 at ratio 0.37 gives 3.7, reported as 3.
            result = (int)(from + (to - from) * ratio);
        }

        return result;
    }
}
