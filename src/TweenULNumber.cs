/*
 * Animates a ulong from one value to another over maxTime seconds, reporting through HandleNumber,
 * which subclasses override to show it. Update reports at most every 0.2 s and finishes with the
 * exact target followed by onFinished. Play starts a run and ResetState or Init stop it.
 */
using UnityEngine;

/// <summary>
/// TweenULNumber play a tween with ulong type.
/// </summary>
public class TweenULNumber : MonoBehaviour {
    public delegate void OnFinished();
    public event OnFinished onFinished;
    private float updateTime;
    private bool isAnim;
    private float countTime;
    private ulong from;
    private ulong to;
    private ulong current;
    protected float deltaUpdateTime = 0.2f;
    protected float maxTime = 1.0f;

    public ulong Current
    {
        get { return current; }
    }

    //init number
    public virtual void Init(ulong val)
    {
        ResetState();
        HandleNumber(val);
    }

    //this func will be invoked in Update(), so inherited classes should overwrite this method.
    protected virtual void HandleNumber(ulong val)
    {
    }

    //play anim with maxTime
    public virtual void Play(ulong from, ulong to, float maxTime)
    {
        this.maxTime = maxTime;
        // maxTime stays changed for later two-argument Play calls.
        Play(from, to);
    }

    //play anim with default maxTime
    public virtual void Play(ulong from, ulong to)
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

    //reset all params before playing.
    public void ResetState()
    {
        isAnim = false;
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
                // The final report uses the exact target, free of the float rounding in the steps.
                current = to;
                HandleNumber(current);

                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }
    }

    ulong GetLocomotorValue(ulong from, ulong to, float ratio)
    {
        ulong result;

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
            // The difference is taken in float so counting down works (100 to 50 at ratio 0.5
            // gives 100 + -25 = 75), but steps for very large values carry float rounding.
            result = (ulong)(from + ((float)to - (float)from) * ratio);
        }

        return result;
    }
}
