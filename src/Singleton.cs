using UnityEngine;

/// <summary>
/// Base for a script with one instance: the last one to run Awake becomes Instance.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
