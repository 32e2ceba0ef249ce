/*
 * Instance caches the first T found by FindObjectOfType and returns null when none exists.
 * OnDestroy clears the cache for the cached object, so the next access searches again.
 */
using UnityEngine;

/// <summary>
/// シングルトンモノビヘイビア
/// </summary>
/// <typeparam name="T">型</typeparam>

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
	public static T Instance {
		get {
			if(instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
               
				if(instance == null) {
                    
                }
			}
			return instance;
		}
	}
    protected virtual void OnDestroy()
    {
	if (instance == this)
	{
	  instance = null;
	}
    }
}
