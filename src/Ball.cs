/*
 * Each frame, checks the ball against the Floor and Obstacles of levels[levelsCompleted-1] and
 * starts the Controller's Lose or Win coroutine once the ball has stalled. Trigger zones are a
 * second path to these coroutines: a FallZone starts Lose after 1.5 seconds, and a FinalLoseZone
 * starts Win. Before any coroutine starts, the code sets ctrl.ifLose or this class's ifResetBall,
 * so later frames of the same event do not start it again.
 */
using UnityEngine;
using System.Collections;

public class Ball : MonoBehaviour {

	Controller ctrl;
	Transform Obstacle;
	Transform Floor;
	public bool ifResetBall;
	public AudioClip FallOffSound;
	// Use this for initialization
	void Start () {
		ctrl = GameObject.Find ("Controller").GetComponent<Controller> ();
		ifResetBall = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (ctrl.levelsCompleted > 0) {
			Obstacle = ctrl.levels[ctrl.levelsCompleted-1].transform.FindChild("Obstacles");
			Floor = ctrl.levels[ctrl.levelsCompleted-1].transform.FindChild("Floor");
			if (!ctrl.ifLose){
				if (Floor.GetComponent<MaterialAngularDrag>().GetIfOnFloor()){
					// The ball counts as lost when it is on the floor, moving under 0.01
					// horizontally, and not touching the obstacle. losePattern false makes Lose
					// play MoreEnergySound.
					if (Mathf.Abs(gameObject.rigidbody.velocity.x) < 0.01f && !Obstacle.GetComponent<Obstacles>().getIfColWithBall()){
						Debug.Log("enter floor lose");
						ctrl.ifLose = true;
						ctrl.losePattern = false;
						Floor.GetComponent<MaterialAngularDrag>().SetIfOnFloor(false);
						StartCoroutine(ctrl.Lose());
					}
				}
			}
			if (!ctrl.ifWin){
				if (Floor.GetComponent<MaterialAngularDrag>().GetIfOnFloor() || Obstacle.GetComponent<Obstacles>().getIfColWithBall()){
					if (Mathf.Abs(gameObject.rigidbody.velocity.x) < 1.5f){
						// A very high angular drag stops a ball that has slowed below 1.5 on the
						// floor or the obstacle from rolling on.
						gameObject.rigidbody.angularDrag = 1000f;
					}
				}
			}
			if (ctrl.ifWin){
				if (Mathf.Abs(gameObject.rigidbody.velocity.x) < 0.9f && !ifResetBall){
					foreach(GameObject curLevel in ctrl.levels){
						if (curLevel.transform.FindChild("Floor").GetComponent<MaterialAngularDrag>().GetIfOnFloor()){
							ifResetBall = true;
							curLevel.transform.FindChild("Floor").GetComponent<MaterialAngularDrag>().SetIfOnFloor(false);
							StartCoroutine(ctrl.Win());
							break;
						}
					}
				}
			}
				

		}
	}

	IEnumerator OnTriggerEnter(Collider col){
		if (col.gameObject.tag == "FallZone" && !ctrl.ifLose){
			ctrl.ifLose = true;
			audio.PlayOneShot(FallOffSound);
			Debug.Log("enter fall zone");
			yield return new WaitForSeconds(1.5f);
			col.isTrigger = false;
			ctrl.losePattern = true;
			StartCoroutine(ctrl.Lose());
		}
		if (col.gameObject.tag == "FinalLoseZone" && ctrl.ifWin && !ifResetBall){
			ifResetBall = true;
			audio.PlayOneShot(FallOffSound);
			Debug.Log("enter final lose zone");
			StartCoroutine(ctrl.Win());
		}
	}
}
