/*
 * Each up or down button belongs to the level two parents above it. A click steps that level among
 * its rampLow, rampMid and rampHigh variants and moves the level's EndPoint, Floor, Star and
 * Obstacles to heights from fixed tables. It then asks the Controller to rearrange the levels. The
 * level's ramp index is kept in rampNum at curlevelNum-2, where curlevelNum is read from the
 * level's Obstacles.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {
	public bool sign;
	int curlevelNum;
	Transform curlevelObject;
	Transform[] ramps;
	/// <summary>
	/// Static, so every button reads and writes the same array. Each button's Start replaces it
	/// with a fresh array set to 2, which is the high ramp.
	/// </summary>
	static int[] rampNum;
	// 0: Low 1: Mid 2: High
	Controller ctrl;
	float[] endPointPosition;
	float[] floorPosition;
	float[] starPosition;
	float[] obstaclesPosition;

	Transform curRamp;
	Transform endPoint;
	Transform floorPoint;
	Transform starPoint;
	Transform obstaclesPoint;

	public AudioClip LevelButtonSound;

	// Use this for initialization
	void Start () {
		ctrl = GameObject.Find("Controller").GetComponent<Controller>();
		curlevelObject = gameObject.transform.parent.parent;
		ramps = new Transform[3];
		rampNum = new int[ctrl.levels.Length];
		for (int i = 0; i < rampNum.Length; i++){
			rampNum[i] = 2;
		}
		ramps[0] = curlevelObject.FindChild("rampLow");
		ramps[1] = curlevelObject.FindChild("rampMid");
		ramps[2] = curlevelObject.FindChild("rampHigh");
		SwitchRender(ramps[0].gameObject, false);
		SwitchRender(ramps[1].gameObject, false);
		SwitchRender(ramps[2].gameObject, true);
		endPoint = curlevelObject.FindChild("EndPoint");
		floorPoint = curlevelObject.FindChild("Floor");
		starPoint = curlevelObject.FindChild("Star");
		obstaclesPoint = curlevelObject.FindChild("Obstacles");
		curlevelNum = obstaclesPoint.GetComponent<Obstacles>().curLevel;
		// Indexed by ramp number 0 to 2, each table gives a marker's local y. x and z are left
		// unchanged.
		endPointPosition = new float[3]{-4.67821f,-7.796376f,-11.18389f};
		floorPosition = new float[3]{-2.986108f, -6.125237f, -9.658626f};
		starPosition = new float[3]{-1.512385f, -4.643382f, -8.063818f};
		obstaclesPosition = new float[3]{-3.645145f, -6.835907f, -10.35012f};
	}

	void OnMouseDown(){
		// sign true moves the index toward 2 and is logged as a down press. sign false moves it
		// toward 0 and is logged as an up press. Both are logged under curlevelNum-1. For example,
		// index 2 with sign false becomes 1, and rampHigh is swapped for rampMid.
		int targetRamp = rampNum[curlevelNum-2];
		if (targetRamp > 2 || targetRamp < 0)
			Debug.Log("error!");
		if (sign == true && targetRamp < 2){
			audio.PlayOneShot(LevelButtonSound);
			targetRamp = rampNum[curlevelNum-2] += 1;
			ChangeRamp(ramps[targetRamp-1], ramps[targetRamp]);
			DataLog.LogDownButton(curlevelNum-1);
		}
		if (sign == false && targetRamp > 0){
			audio.PlayOneShot(LevelButtonSound);
			targetRamp = rampNum[curlevelNum-2] -= 1;
			ChangeRamp(ramps[targetRamp+1], ramps[targetRamp]);
			DataLog.LogUpButton(curlevelNum-1);
		}
	}

	/// <summary>
	/// For a moment the level root is parented under the new ramp at its own position, then the
	/// ramp is put back under the level.
	/// </summary>
	void ChangeRamp(Transform rampFrom, Transform rampTo){
		SwitchRender(rampFrom.gameObject, false);
		SwitchRender(rampTo.gameObject, true);
		rampTo.parent = null; 
		rampTo.position = curlevelObject.position;
		curlevelObject.parent = rampTo;
		curlevelObject.localPosition = new Vector3(0,0,0);
		curlevelObject.parent = null; 
		rampTo.parent = curlevelObject; 

		// Setting this flag makes the Controller rearrange all levels on its next Update, after
		// the markers below have moved.
		ctrl.rampHeightChange = true;
		endPoint.localPosition = new Vector3(endPoint.localPosition.x, 
	                                     endPointPosition[rampNum[curlevelNum-2]], 
	                                     endPoint.localPosition.z);
		floorPoint.localPosition = new Vector3(floorPoint.localPosition.x,
		                                       floorPosition[rampNum[curlevelNum-2]],
		                                       floorPoint.localPosition.z);
		starPoint.localPosition = new Vector3(starPoint.localPosition.x,
		                                      starPosition[rampNum[curlevelNum-2]],
		                                      starPoint.localPosition.z);
		obstaclesPoint.localPosition = new Vector3(obstaclesPoint.localPosition.x,
		                                      obstaclesPosition[rampNum[curlevelNum-2]],
		                                      obstaclesPoint.localPosition.z);
		Debug.Log(rampNum[curlevelNum-2]);
	}

	/// <summary>
	/// Hidden ramps keep their colliders but as triggers, so the ball passes through them.
	/// </summary>
	public void SwitchRender(GameObject target, bool flag){
		Renderer[] tempRenderer = target.GetComponentsInChildren<Renderer>();
		foreach(Renderer curRender in tempRenderer){
			curRender.enabled = flag;
			Debug.Log("set " + target + "render enable: " + flag);
		}
		Collider[] tempCollider = target.GetComponentsInChildren<Collider>();
		foreach(Collider curCollider in tempCollider){
			curCollider.isTrigger = !flag;
		}
	}
}
