/*
 * Animates a float linearly from one value to another over maxTime seconds and reports progress
 * through HandleNumber, which subclasses override to show it. Update reports at most once per
 * deltaUpdateTime (0.06 s) and always ends with an exact report of the target, then onFinished.
 * Play starts a run; ResetState or Init stop it.
 */
using UnityEngine;

/// <summary>
/// TweenFNumber play a tween with float type.
/// </summary>
public class TweenFNumber : MonoBehaviour {
    public delegate void OnFinished();
    public event OnFinished onFinished;
    private float updateTime;
    private bool isAnim;
    private float countTime;
    private float from;
    private float to;
    private float current;
    protected float deltaUpdateTime = 0.06f;
    public float maxTime = 1.0f;

    public float Current
    {
        get { return current; }
    }

    //init number
    public virtual void Init(float val)
    {
        // Stops any running tween and reports val without changing Current.
        ResetState();
        HandleNumber(val);
    }

    //this func will be invoked in Update(), so inherited classes should overwrite this method.
    protected virtual void HandleNumber(float val)
    {
    }

    //play anim with maxTime
    public virtual void Play(int from, int to, float maxTime)
    {
        // maxTime stays changed for later Play(float, float) calls.
        this.maxTime = maxTime;
        Play((float)from, (float)to);
    }

    //play anim with default maxTime
    public virtual void Play(float from, float to)
    {
        // Changes under 0.01 are ignored: no run starts and neither HandleNumber nor onFinished is
        // called.
        if (Mathf.Abs(from - to) < 0.01f)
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
                    // Reset to zero rather than reduced, so reports are at least 0.06 s apart.
                    updateTime = 0.0f;
                    // e.g. 0 to 100 over 1 s reports about 50 at 0.5 s.
                    current = GetLocomotorValue(from, to, countTime / maxTime);
                    HandleNumber(current);
                }
            }
            else
            {
                isAnim = false;
                current = to;
                HandleNumber(current);

                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }
    }

    float GetLocomotorValue(float from, float to, float ratio)
    {
        float result;

        // A ratio outside 0..1 gives the end value on that side.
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
            result = from + (to - from) * ratio;
        }

        return result;
    }
}
