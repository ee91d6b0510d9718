using UnityEngine;

/// <summary>
/// Singleton<T> should be inherited with CAPITAL name of T, 
/// that you can get the instance of class by using ClassName.Instance name. 
/// Make sure that you have only one instance of this class.
/// </summary>
/// 
public class Singleton<T> : MonoBehaviour
    where T : MonoBehaviour
{
    /// <summary>
    /// Each closed generic type keeps its own static field, so every T has one instance.
    /// </summary>
    private static T _instance;
    public static T Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Subclasses that override Awake must call base.Awake, or Instance is never set.
    /// </summary>
    protected virtual void Awake()
    {

        if (_instance == null)
        {
            _instance = this as T;
        }
        else
        {
            // A second copy destroys its whole GameObject, other components included, and keeps
            // the first instance.
            Component.Destroy(this.gameObject);
            UnityEngine.Debug.LogWarning(_instance.name + " instance should be singleton!");
            return;
        }
    }

    /// <summary>
    /// Only the registered instance clears the field, so destroying a duplicate leaves the original
    /// in place.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}

/// <summary>
/// SingletonDontDestroyOnLoad<T> is similar with Singleton except this will be executed dontDestroyOnLoad() method 
/// </summary>
/// 

public class SingletonDontDestroyOnLoad<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    public static T Instance
    {
        get { return _instance; }
    }

    protected virtual void Awake()
    {

        if (_instance == null)
        {
            _instance = this as T;
            // Only the first instance is kept across scene loads; copies in later scenes are
            // destroyed.
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Component.Destroy(this.gameObject);
            UnityEngine.Debug.LogWarning(_instance.name + " instance should be singleton!");
            return;
        }
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
