/*
 * Each level's obstacle, numbered curLevel. Ball contact leads to NextLevel: at once for levels 0
 * and 1, and for higher levels when Update sees the ball still touching and slower than 1
 * horizontally. NextLevel records the ball position, plays a sound, moves the camera on, and then
 * increments ctrl.levelsCompleted. The obstacle at levels.Length+1 starts Win instead. Clicking
 * the current level's obstacle hides it.
 */
using UnityEngine;
using System.Collections;

public class Obstacles : MonoBehaviour {
	public int curLevel;
	Controller ctrl;
	bool ifCollideWithBall;
	Transform FallZone;
	bool clickEnable;
	bool ifEnterNextLevel;
	Transform Ball;
	public AudioClip Level1GravitySound;
	public AudioClip ObscDispSound;
	public AudioClip yeahSound;
	GameObject clickArrow;
	// Use this for initialization
	void Start () {
		ctrl = GameObject.Find("Controller").GetComponent<Controller>();
		// The FallZone starts disabled and is armed only after the ball has left this obstacle.
		if (curLevel > 1){
			FallZone = gameObject.transform.FindChild("FallZone");
			FallZone.collider.enabled = false;
		}
		Ball = GameObject.FindGameObjectWithTag("Ball").transform;
		clickArrow = GameObject.Find ("ClickArrow");
	}
	
	// Update is called once per frame
	void Update () {
		if (!ifEnterNextLevel && ifCollideWithBall && curLevel > 1 && DetectNextLevel()){
			ifEnterNextLevel = true;
			StartCoroutine(NextLevel());
		}
	}

	void OnCollisionEnter(Collision col){
		if (col.gameObject.tag == "Ball" && !ifCollideWithBall){
			ifCollideWithBall = true;
			if (curLevel < 2){
				StartCoroutine(NextLevel());
			}
			Debug.Log("curlevel: " + curLevel);
		}
		if (col.gameObject.tag == "Ball" && curLevel == ctrl.levels.Length+1 && ctrl.ifWin){
			Debug.Log("enter final win");
			StartCoroutine(ctrl.FinalWin());
		}
	}
	
	void OnCollisionExit(Collision col){
		// Leaving before the next level is reached clears contact and arms the FallZone trigger,
		// which Ball treats as a loss.
		if (curLevel > 1 && col.gameObject.tag == "Ball" && !ifEnterNextLevel){
			ifCollideWithBall = false;
			if (curLevel > 1){
				FallZone.collider.enabled = true;
				FallZone.collider.isTrigger = true;
			}
		}
	}

	void OnMouseDown(){
		Debug.Log("levelcompleted:  " + ctrl.levelsCompleted);
		Debug.Log("current level:  " + curLevel);
		Debug.Log("ctrl.moveEnable:  " + ctrl.moveEnable);
		Debug.Log ("clickEnable:  " + clickEnable);
		// && binds tighter than ||, so this reads (moveEnable && clickEnable && curLevel ==
		// levelsCompleted) || (ifWin && curLevel == 1).
		if (ctrl.moveEnable && clickEnable && curLevel == ctrl.levelsCompleted || ctrl.ifWin && curLevel == 1){
			obstacleDisappear();
			if (curLevel == 0){
				Destroy (clickArrow);
			}
		}
	}

	void obstacleDisappear(){
		if (gameObject.renderer.enabled){
			audio.volume = 0.1f;
			audio.PlayOneShot(ObscDispSound);
			gameObject.renderer.enabled = false;
			gameObject.collider.isTrigger = true;
			// While an obstacle is gone, every level's ramp buttons are locked.
			ctrl.RampHeightAllChange(false);
		}
	}

	IEnumerator NextLevel(){
		// Win only logs before its first 2-second wait, so ifWin is set before Win does anything
		// else.
		if (curLevel == ctrl.levels.Length+1 && !ctrl.ifWin){
			DataLog.LogWin(curLevel-1);
			StartCoroutine(ctrl.Win());
			ctrl.ifWin = true;
		} else {
			// With levelsCompleted 1, the ball is stored at slot 1, which Lose reads after the
			// increment makes the count 2. At -1, for the first obstacle, nothing is stored.
			if(ctrl.levelsCompleted > -1){
				Debug.Log("recording ball position");
				ctrl.levelBallInitPos[ctrl.levelsCompleted] = GameObject.FindGameObjectWithTag("Ball").transform.position;
			}
			
			yield return new WaitForSeconds(1);
			// Level 0 skips the camera move. Level 1 waits an extra 4 seconds while its gravity
			// sound plays.
			if (curLevel != 0){
				if (curLevel == 1){
					audio.volume = 1f;
					audio.PlayOneShot(Level1GravitySound);
					yield return new WaitForSeconds(4);
				}else{
					audio.volume = 1f;
					audio.PlayOneShot(yeahSound);
					DataLog.LogWin(curLevel-1);
				}
				yield return new WaitForSeconds(1);
				StartCoroutine(ctrl.MoveCamera(ctrl.levels[ctrl.levelsCompleted].transform.FindChild("CamPosition"),
				                               ctrl.cameraSize[ctrl.levelsCompleted+1], 2));
			}
			yield return new WaitForSeconds(1);
			clickEnable = true;
			ctrl.levelsCompleted += 1;
		}
	}
	

	public bool getIfColWithBall(){
		return ifCollideWithBall;
	}

	bool DetectNextLevel(){
		Ball = GameObject.FindGameObjectWithTag("Ball").transform;
		// The ball is looked up again because ReplaceBall destroys and recreates it.
		if (Mathf.Abs(Ball.rigidbody.velocity.x) < 1f){
			Debug.Log("enter next level");
			return true;
		} else return false;
	}
}
