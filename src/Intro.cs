using UnityEngine;

public class Intro : MonoBehaviour {
	GameObject StartText;
	int t;
	// Use this for initialization
	void Start () {
		StartText = GameObject.Find("Start_Text");
		StartText.guiText.material.color = Color.magenta;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Space)){
			Application.LoadLevel("MainScene");
		}
		// Counts frames, so the text toggles every 31 frames and the blink rate depends on frame
		// rate.
		t++;
		Debug.Log(StartText.guiText.enabled);
		if (t>30){
			StartText.guiText.enabled = !StartText.guiText.enabled;
			t = 0;
		}
	}
}
