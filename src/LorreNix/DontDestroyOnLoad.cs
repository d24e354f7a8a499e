/*
 * Keeps the first instance across scene loads and destroys the GameObject of any later copy.
 */
using UnityEngine;

namespace LorreNix{
public class DontDestroyOnLoad : MonoBehaviour
{
    private static DontDestroyOnLoad _thisInstance;

    void Awake()
    {
        if(_thisInstance == null)
        {
            _thisInstance = this;
        }else{
            Destroy(gameObject); 
        }
        DontDestroyOnLoad(gameObject);
    }
}
}
