/*
 * Survives scene loads and, through JNI, passes the current Android activity to a static
 * doScreenShoot method on a Java listener class. The using blocks release both Java class
 * references.
 */
using UnityEngine;

public class MtScreenShoot : MonoBehaviour
{
	void Start(){
		DontDestroyOnLoad (this);
	}

	public void doScreenShoot(string message){
		using (AndroidJavaClass java = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {

			using (AndroidJavaClass jStartActivity1 = new AndroidJavaClass("com.morningtec.mtsdk.ScreenShootListener")) {
	            
				jStartActivity1.CallStatic ("doScreenShoot", new object[]{ java.GetStatic<AndroidJavaObject> ("currentActivity") });
			}
		}
	}
}
