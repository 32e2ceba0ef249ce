/*
 * Keeps one instance alive across scenes. OnRegister stores a registration ID in static fields. A
 * Java helper object created in Start supplies the InfoAvailable value.
 */
using System;
using UnityEngine;

public class AndroidUtilManager : SingletonMonoBehaviour<AndroidUtilManager> {
	private AndroidJavaObject unityUtil;

	public static bool bRegist;
	public static string regID = String.Empty;

	void Awake ()
	{
		// Any copy other than the registered instance destroys its own GameObject, so only one
		// survives scene loads.
		if(this != SingletonMonoBehaviour<AndroidUtilManager>.Instance)
		{
			Destroy (this.gameObject);
			return;
		}
		DontDestroyOnLoad (this.gameObject);
	}

	// Use this for initialization
	void Start () {
		unityUtil = new AndroidJavaObject ("com.meldalia.unityutil.UnityUtil");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnRegister(string registerId)
	{
		regID = registerId;
		bRegist = true;
	}

	public String getReisterID()
	{
		if (bRegist == true) {
			return regID;
		} else {
			return String.Empty;
		}
	}

	public bool isReisterID()
	{
		return bRegist;
	}

	public long InfoAvailable ()
	{
        	// Returns 0 when called before Start has created the Java object.
        	if (null == unityUtil) return 0;

		long result = 0;
		result = unityUtil.Call<long> ("InfoAvailable");
		return result;
	}
}
