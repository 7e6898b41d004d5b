/*
 * Holds the shared state that Ball, Obstacles and LevelButton read and write: the win and lose
 * flags, levelsCompleted, and each level's recorded ball start position. Start lays the levels end
 * to end, hides the ball and instructions, and runs the Level1 intro. Obstacles drive MoveCamera
 * when a level is reached. Lose and Win respawn the ball through ReplaceBall and restore an
 * obstacle. Ramp button colliders are switched off everywhere and then re-enabled only for the
 * current level.
 */
using UnityEngine;
using System.Collections;


public class Controller : MonoBehaviour {
	public bool ifLose;
	public bool ifWin;
	/// <summary>
	/// True makes Lose play LessEnergySound, false MoreEnergySound. Fall-zone losses set it true
	/// and floor stalls set it false.
	/// </summary>
	public bool losePattern = true;
	public bool moveEnable = true;
	private Vector3 initBallPos;
	public bool rampHeightChange;
	public bool ifRepeatLevel;
	/// <summary>
	/// Starts at -1, and Obstacles.NextLevel adds one per level reached. Code here treats
	/// levels[levelsCompleted-1] as the current level, so that index is valid only once the count
	/// is at least 1.
	/// </summary>
	public int levelsCompleted = -1;
	public GameObject[] levels;
	private int levelNum;
	/// <summary>
	/// Indexed 0 at start, levelsCompleted+1 per level, levels.Length+1 for the final view and
	/// levels.Length+2 for the win view. It therefore needs at least levels.Length+3 entries.
	/// </summary>
	public float[] cameraSize;
	public Texture2D[] textures;
	/// <summary>
	/// Start replaces this with one slot per level. Obstacles.NextLevel fills slot levelsCompleted
	/// when a level is entered, and Lose respawns the ball from there.
	/// </summary>
	public Vector3[] levelBallInitPos;
	private GameObject MainCamera;
	private GameObject Instructions;
	private GameObject Ball;
	private GameObject Level1Obstacles;
	public GameObject Ball_Prefab;
	GameObject clickArrow;
	public AudioClip LessEnergySound;
	public AudioClip MoreEnergySound;
	// Use this for initialization
	void Start () {
		// starts level 1 and initializes variables
		levelNum = levels.Length;
		levelBallInitPos = new Vector3[levels.Length];
		LevelRearrange();
		MainCamera = GameObject.Find("MainCamera");
		Instructions = GameObject.Find ("Instructions");
		Ball = GameObject.Find("Ball");
		Ball.renderer.enabled = false;
		Level1Obstacles = GameObject.FindGameObjectWithTag("Level1Obstacles");
		Instructions.renderer.enabled = false;
		MainCamera.transform.position = GameObject.Find("CamInitPosition").transform.position;
		MainCamera.camera.orthographicSize = cameraSize[0];
		StartCoroutine(Level1());
		// Clicks stay disabled until Level1 finishes its timed intro.
		moveEnable = false;
		RampHeightAllChange(false);
		clickArrow = GameObject.Find ("ClickArrow");
	}
	
	// Update is called once per frame
	void Update () {
		// LevelButton sets this after a ramp swap moves an EndPoint. The flag is cleared first, so
		// the levels are rearranged once per request.
		if (rampHeightChange){
			rampHeightChange = false;
			LevelRearrange();
		}
	}

	void LevelRearrange(){
		for (int i = 1; i < levelNum; i++){
			// Each level is placed at the previous level's EndPoint, so a ramp change in one level
			// shifts every later level. The loop runs upward because level i reads the
			// already-moved level i-1. With three levels, level 1 snaps to level 0's EndPoint,
			// then level 2 to level 1's new EndPoint.
			levels[i].transform.position = levels[i-1].transform.FindChild("EndPoint").position;
		}
	}

	/// <summary>
	/// Plays the appear particles, shows the ball after 0.4 seconds, shows the first instruction
	/// texture for 4 seconds, then enables clicks and the click arrow.
	/// </summary>
	IEnumerator Level1(){
		yield return new WaitForSeconds(1);
		Ball.transform.FindChild("Appear").particleEmitter.emit = true;
		yield return new WaitForSeconds(0.4f);
		Ball.renderer.enabled = true;
		yield return new WaitForSeconds(1);
		Instructions.renderer.material.mainTexture = textures[0];
		Instructions.renderer.enabled = true;
		yield return new WaitForSeconds(4);
		Instructions.renderer.enabled = false;
		moveEnable = true;
		clickArrow.renderer.enabled = true;
	}

	/// <summary>
	/// The wait is a fixed 2 seconds whatever t is. That outlasts the 1 second Obstacles.NextLevel
	/// waits before incrementing levelsCompleted, so the checks below see the new count. When the
	/// count is 1, the ball position is saved as initBallPos for the Win reset.
	/// </summary>
	public IEnumerator MoveCamera(Transform moveTo, float targetSize, float t){
	// Moves camera to target position and zoom to target size
		moveEnable = false;
		iTween.MoveTo(MainCamera,
		              iTween.Hash("time", t, "position", moveTo,
		            	"easetype", iTween.EaseType.easeOutExpo));
		ChangeCameraSize (MainCamera.camera.orthographicSize, targetSize, 2);
		yield return new WaitForSeconds(2);
		if (levelsCompleted == 1){
			initBallPos = Ball.transform.position;
			yield return new WaitForSeconds(1);
			Instructions.renderer.material.mainTexture = textures[1];
			Instructions.renderer.enabled = true;
			yield return new WaitForSeconds(3);
			Instructions.renderer.material.mainTexture = textures[2];
			yield return new WaitForSeconds(3);
			Instructions.renderer.enabled = false;
		}
		if (!ifWin){
			moveEnable = true;
			RampHeightAllChange(false);
			RampHeightChangeEnable(levels[levelsCompleted-1]);
		}
	}
	

	/// <summary>
	/// iTween calls updateFromValue on MainCamera at each step, which writes the tweened value into
	/// orthographicSize.
	/// </summary>
	public void ChangeCameraSize(float sizeFrom, float sizeTo, float t){
	// Animates change from sizeFrom to sizeTo for time t
		iTween.ValueTo(MainCamera,
		               iTween.Hash("from", sizeFrom, "to", sizeTo, 
		            	"onupdate", "updateFromValue", "time", t,
		            	"easetype", iTween.EaseType.easeOutExpo));
	}

	/// <summary>
	/// Every level must have Buttons/DownButton and Buttons/UpButton children with a collider, or
	/// FindChild returns null here.
	/// </summary>
	public void RampHeightAllChange(bool flag){
		foreach(GameObject curLevel in levels){
			curLevel.transform.FindChild("Buttons").
				FindChild("DownButton").GetComponentInChildren<Collider>().enabled = flag;
			curLevel.transform.FindChild("Buttons").
				FindChild("UpButton").GetComponentInChildren<Collider>().enabled = flag;
		}
	}

	void RampHeightChangeEnable(GameObject curGameObject){
		curGameObject.transform.FindChild("Buttons").
			FindChild("DownButton").GetComponentInChildren<Collider>().enabled = true;
		curGameObject.transform.FindChild("Buttons").
			FindChild("UpButton").GetComponentInChildren<Collider>().enabled = true;
	}

	/// <summary>
	/// After 2 seconds the camera pans to CamFinalPosition, and 3.3 seconds later the ball respawns
	/// at initBallPos with Level1Obstacles restored. Then all ramp buttons are enabled and the
	/// counters are written out.
	/// </summary>
	public IEnumerator Win(){
		Debug.Log("enter win");
		yield return new WaitForSeconds(2);
		StartCoroutine(MoveCamera(GameObject.Find("CamFinalPosition").transform,
		                          cameraSize[levels.Length+1], 5));
		yield return new WaitForSeconds(3.3f);
		Ball = GameObject.FindGameObjectWithTag("Ball");
		Ball.transform.rotation = new Quaternion(0,0,0,0);
		StartCoroutine(ReplaceBall(initBallPos, Level1Obstacles));
		Ball.GetComponent<Ball>().ifResetBall = false;
		Debug.Log("finish win, ifresetball: " + Ball.GetComponent<Ball>().ifResetBall);
		RampHeightAllChange(true);

		// The file name is the local time formatted as year_month_day_hour_minute_second plus
		// .log, relative to the working directory.
		DataLog.WriteFile(System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")+".log");
	}

	public IEnumerator Lose(){
		Debug.Log ("lose");
		Debug.Log ("levelscompleted: " + levelsCompleted);
		Debug.Log("destroy ball" + Ball);
		Ball = GameObject.FindGameObjectWithTag("Ball");
		ifRepeatLevel = true;
		// With levelsCompleted 3, the ball respawns at slot 2 and levels[1]'s Obstacles are
		// restored. At 1 it uses slot 0 and the tagged Level1Obstacles.
		if (levelsCompleted > 1){
			StartCoroutine(ReplaceBall(levelBallInitPos[levelsCompleted-1], 
			                           levels[levelsCompleted-2].transform.Find("Obstacles").gameObject));
		} else if (levelsCompleted == 1){
			Debug.Log("rebuild level1obstacles" + Level1Obstacles);
			StartCoroutine(ReplaceBall(levelBallInitPos[levelsCompleted-1], Level1Obstacles));
		}
		if (losePattern){
			audio.PlayOneShot(LessEnergySound);
		} else {
			audio.PlayOneShot(MoreEnergySound);
		}
		// ifLose is cleared without waiting for ReplaceBall to finish. The fail is logged under
		// level number levelsCompleted.
		ifLose = false;
		RampHeightChangeEnable(levels[levelsCompleted-1]);
		DataLog.LogFail(levelsCompleted);
		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Visible means solid, and hidden means a trigger the ball passes through.
	/// </summary>
	public void SwitchOneRender(GameObject target, bool flag){
		target.renderer.enabled = flag;
		target.collider.isTrigger = !flag;
	}


	/// <summary>
	/// Places the fireworks and CamWinPosition 4 units right of the ball and 1 and 2 units above
	/// it, then zooms to cameraSize[levels.Length+2].
	/// </summary>
	public IEnumerator FinalWin(){
		yield return new WaitForSeconds(1);
		GameObject.Find("Fireworks").transform.position = new Vector3(Ball.transform.position.x + 4, Ball.transform.position.y+1,
		                                                        GameObject.Find("Fireworks").transform.position.z);
		GameObject.Find("CamWinPosition").transform.position = new Vector3(
			Ball.transform.position.x + 4, Ball.transform.position.y + 2,
			GameObject.Find("Fireworks").transform.position.z );
		GameObject.Find("Fireworks").renderer.enabled = true;
		Ball.transform.rotation = new Quaternion(0,0,0,0);
		StartCoroutine(MoveCamera(GameObject.Find("CamWinPosition").transform,
		                          cameraSize[levels.Length+2], 5));
	}

	/// <summary>
	/// Plays Disappear if the ball has it, destroys the ball, and waits 1 second. Then it restores
	/// the obstacle and instantiates Ball_Prefab with rotation (0,0,0,0). Because the ball is a new
	/// instance each time, the Ball field and other classes look it up again by tag.
	/// </summary>
	IEnumerator ReplaceBall(Vector3 newPosition, GameObject restoreObstacle){
		Debug.Log("replace ball");
		if (Ball.transform.FindChild("Disappear")) {
			Ball.transform.FindChild("Disappear").particleEmitter.emit = true;
			yield return new WaitForSeconds (0.7f);	
			Ball.renderer.enabled = false;
			yield return new WaitForSeconds (0.5f);
		}
		Destroy (Ball);
		yield return new WaitForSeconds (1);
		SwitchOneRender(restoreObstacle, true);
		Instantiate (Ball_Prefab, newPosition, new Quaternion (0, 0, 0, 0));
		// Destroy completes by frame end and a second has passed, so this tag lookup finds the new
		// instance.
		Ball = GameObject.FindGameObjectWithTag ("Ball");
		if (Ball.transform.FindChild("Appear")){
			Ball.renderer.enabled = false;
			Ball.transform.FindChild("Appear").particleEmitter.emit = true;
			yield return new WaitForSeconds(0.4f);
			Ball = GameObject.FindGameObjectWithTag("Ball");
			Ball.renderer.enabled = true;
			yield return new WaitForSeconds(0.3f);
		}

		Debug.Log("finish replace ball");
	}
}
