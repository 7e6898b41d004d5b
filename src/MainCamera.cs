using UnityEngine;

public class MainCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Target of the "onupdate" callback in Controller.ChangeCameraSize. The method name must match
	/// that string.
	/// </summary>
	public void updateFromValue(float newValue){
		camera.orthographicSize = newValue;
	}
}
