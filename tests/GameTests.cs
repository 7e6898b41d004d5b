/*
 * Plays the game as the example's line handler does: each test's constructor starts a fresh Intro
 * through Player.Start, then feeds lines such as "key Space", "wait 7" or "hit Obstacle1" to
 * Player.Handle and inspects the scene through Player.Find and the Controller's fields. Everything
 * written to the console is captured, so a sound shows up as a "sound: name" line that Said can
 * count. Opening, ToLevel1 and ClimbToTheWin are the shared openings that later tests build on,
 * each continuing from where the one before left the game. A "wait" runs whole frames of 0.02
 * seconds, so "wait 0.1" is 5 frames and "wait 16" is 800.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// One test a job of the game, played through the example's scenes and line handler as the player plays.
// The tests of this class run one at a time, since the scripts keep static state.
public class GameTests {
	/// <summary>
	/// Holds all console output since this test began, so every count made by Said covers the whole
	/// test, not just the last lines played.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// A new empty folder for each test; it becomes the current directory, so a log written under a
	/// relative name lands here and the win test can expect exactly one file.
	/// </summary>
	readonly string logFolder = Directory.CreateTempSubdirectory().FullName;

	public GameTests() {
		Console.SetOut(output);
		// Output, folder and the static levelDic are set up before Start, so the Intro scene and
		// everything after it belong to this test alone.
		Environment.CurrentDirectory = logFolder;
		((IDictionary)typeof(DataLog).GetField("levelDic", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		Player.Start();
	}

	void Play(params string[] lines) { foreach (string line in lines) Player.Handle(line); }
	/// <summary>
	/// Splitting on the text gives one more piece than it has matches: output holding "sound: x"
	/// twice splits into 3 pieces, giving 2.
	/// </summary>
	int Said(string text) { return output.ToString().Split(text).Length - 1; }
	static GameObject Find(string path) { return Player.Find(path); }
	static Controller Ctrl { get { return Find("Controller").GetComponent<Controller>(); } }
	/// <summary>
	/// The first ball built in the main scene was taken out of the scene's objects by KeepAsPrefab,
	/// so the tag finds the second one, the ball in play.
	/// </summary>
	static Vector3 BallPosition { get { return GameObject.FindGameObjectWithTag("Ball").transform.position; } }

	static void Near(Vector3 expected, Vector3 actual) {
		Vector3 d = expected - actual;
		// Adds the three axis gaps: being off by 0.004 on every axis gives 0.012 and fails.
		Assert.True(Math.Abs(d.x) + Math.Abs(d.y) + Math.Abs(d.z) < 0.01f, expected + " expected, was " + actual);
	}

	/// <summary>
	/// Under 7 seconds after the hit the click on Obstacle0 is ignored (see the release test), so
	/// the opening waits 7.
	/// </summary>
	void Opening() { Play("key Space", "wait 0.1", "hit Obstacle0", "wait 7", "click Obstacle0"); }
	/// <summary>
	/// Puts the ball at (-3, 1, 0), the point that the fail tests later expect it to be put back
	/// to.
	/// </summary>
	void ToLevel1() { Opening(); Play("at -3 1 0", "hit Obstacle1", "wait 16"); }
	void ClimbToTheWin() {
		Play("click Obstacle1", "hit Level1/Obstacles", "wait 5", "click Level1/Obstacles", "hit Level2/Obstacles", "wait 5",
			"click Level2/Obstacles", "hit Level3/Obstacles", "wait 8");
	}

	[Fact]
	public void IntroBlinksMagentaAndSpaceLoadsTheMainScene() {
		GUIText text = Find("Start_Text").guiText;
		// 0.6 seconds is 30 frames; the next assertions tie the first blink to the frame after
		// that.
		Play("wait 0.6");
		Assert.Equal(Color.magenta, text.material.color);
		Assert.True(text.enabled);
		Play("wait 0.02");
		Assert.False(text.enabled);
		// One frame is enough: Update sees the key and loads the level, and the stub swaps the
		// scene at the end of that same frame.
		Play("key Space", "wait 0.02");
		Assert.Null(Find("Start_Text"));
		Assert.NotNull(Find("Controller"));
	}

	[Fact]
	public void Level1OpensWithTheBallTheInstructionsThenTheArrow() {
		// Two frames: the first loads the main scene at its end, the second runs Start on the new
		// scripts.
		Play("key Space", "wait 0.04");
		Camera camera = Find("MainCamera").camera;
		Near(Find("CamInitPosition").transform.position, camera.transform.position);
		Assert.Equal(Ctrl.cameraSize[0], camera.orthographicSize);
		Assert.False(Find("Level1/Buttons/UpButton").collider.enabled);
		Play("wait 1.2");
		Assert.True(Find("Ball/Appear").particleEmitter.emit);
		Assert.False(Find("Ball").renderer.enabled);
		Play("wait 1.8");
		Assert.True(Find("Ball").renderer.enabled);
		Assert.True(Find("Instructions").renderer.enabled);
		Assert.Same(Ctrl.textures[0], Find("Instructions").renderer.material.mainTexture);
		Assert.False(Ctrl.moveEnable);
		Play("wait 4");
		Assert.False(Find("Instructions").renderer.enabled);
		Assert.True(Ctrl.moveEnable);
		Assert.True(Find("ClickArrow").renderer.enabled);
	}

	[Fact]
	public void OnlyTheCurrentObstacleReleasesTheBallOnceTheOpeningEnds() {
		// About 3 seconds after the hit is too early, so Obstacle0 stays visible.
		Play("key Space", "wait 0.1", "hit Obstacle0", "wait 3", "click Obstacle0");
		Assert.True(Find("Obstacle0").renderer.enabled);
		Play("wait 4", "click Obstacle1");
		Assert.True(Find("Obstacle1").renderer.enabled);
		// The frame after the click lets the release finish before the checks.
		Play("click Obstacle0", "wait 0.02");
		Assert.False(Find("Obstacle0").renderer.enabled);
		Assert.True(Find("Obstacle0").collider.isTrigger);
		Assert.Null(Find("ClickArrow"));
		Play("hit Obstacle1", "wait 16");
		Assert.True(Find("Level1/Buttons/UpButton").collider.enabled);
		Play("click Obstacle1");
		Assert.False(Find("Obstacle1").renderer.enabled);
		Assert.False(Find("Level1/Buttons/UpButton").collider.enabled);
	}

	[Fact]
	public void ReachingTheNextObstacleMovesAndZoomsTheCameraToTheNextLevel() {
		Opening();
		// Halfway through the move: the size must lie strictly between 6.1 and 7.9 (cameraSize 6
		// and 8), and y between Level1's CamPosition plus 0.1 and 1.9, just under
		// CamInitPosition's height of 2.
		Play("at -3 1 0", "hit Obstacle1", "wait 6.2");
		Camera camera = Find("MainCamera").camera;
		Assert.InRange(camera.orthographicSize, Ctrl.cameraSize[1] + 0.1f, Ctrl.cameraSize[0] - 0.1f);
		Assert.InRange(camera.transform.position.y, Find("Level1/CamPosition").transform.position.y + 0.1f, 1.9f);
		Play("wait 3");
		Near(Find("Level1/CamPosition").transform.position, camera.transform.position);
		Assert.Equal(Ctrl.cameraSize[1], camera.orthographicSize);
		Assert.Equal(1, Said("sound: Level1GravitySound"));
		Assert.Same(Ctrl.textures[1], Find("Instructions").renderer.material.mainTexture);
		Play("wait 3");
		Assert.Same(Ctrl.textures[2], Find("Instructions").renderer.material.mainTexture);
		Play("wait 4");
		Assert.Equal(1, Ctrl.levelsCompleted);
		Assert.True(Find("Level1/Buttons/UpButton").collider.enabled);
		// The point where the ball touches the next obstacles, (8, -9, 0), becomes level 2's
		// starting point.
		Play("click Obstacle1", "at 8 -9 0", "hit Level1/Obstacles", "wait 5");
		Near(new Vector3(8, -9, 0), Ctrl.levelBallInitPos[1]);
		Assert.Equal(1, Said("sound: yeahSound"));
		Near(Find("Level2/CamPosition").transform.position, camera.transform.position);
		Assert.Equal(Ctrl.cameraSize[2], camera.orthographicSize);
		Assert.Equal(2, Ctrl.levelsCompleted);
		Assert.True(Find("Level2/Buttons/UpButton").collider.enabled);
		Assert.False(Find("Level1/Buttons/UpButton").collider.enabled);
	}

	[Fact]
	public void RampButtonsSwitchTheRampNoFurtherThanHighOrLowAndMoveTheLevelsAfterIt() {
		ToLevel1();
		// Down at High changes nothing, and one Up then gives Mid; of the four clicks in this test
		// only two change the ramp, which matches the two button sounds counted below.
		Play("click Level1/Buttons/DownButton", "click Level1/Buttons/UpButton", "wait 0.04");
		Assert.True(Find("Level1/rampMid").renderer.enabled);
		Assert.False(Find("Level1/rampMid").collider.isTrigger);
		Assert.False(Find("Level1/rampHigh").renderer.enabled);
		float[] heights = new[] { "EndPoint", "Floor", "Star", "Obstacles" }.Select(n => Find("Level1/" + n).transform.localPosition.y).ToArray();
		// Mid heights; at High, which every ramp starts with, BuildLevel placed these at
		// -11.18389, -9.658626, -8.063818 and -10.35012.
		Assert.Equal(new[] { -7.796376f, -6.125237f, -4.643382f, -6.835907f }, heights);
		// Each level starts where the one before it ends, so moving Level1's end moves Level2 and
		// Level3 with it.
		Near(Find("Level1/EndPoint").transform.position, Find("Level2").transform.position);
		Near(Find("Level2/EndPoint").transform.position, Find("Level3").transform.position);
		Play("click Level1/Buttons/UpButton", "click Level1/Buttons/UpButton");
		Assert.True(Find("Level1/rampLow").renderer.enabled);
		Assert.Equal(-4.67821f, Find("Level1/EndPoint").transform.localPosition.y);
		Assert.Equal(2, Said("sound: LevelButtonSound"));
	}

	[Fact]
	public void OvershootingIntoTheFallZoneReplacesTheBallAtTheLevelsStart() {
		ToLevel1();
		// Still touching the obstacles when entering the fall zone gives no fall; after leaving
		// them, the same entry counts.
		Play("click Obstacle1", "at 12 -12 0", "speed 3", "hit Level1/Obstacles", "enter Level1/Obstacles/FallZone");
		Assert.Equal(0, Said("sound: FallOffSound"));
		Play("leave Level1/Obstacles", "enter Level1/Obstacles/FallZone");
		Assert.Equal(1, Said("sound: FallOffSound"));
		Play("wait 4.5");
		Near(new Vector3(-3, 1, 0), BallPosition);
		Assert.True(Find("Obstacle1").renderer.enabled);
		Assert.False(Find("Obstacle1").collider.isTrigger);
		Assert.Equal(1, Said("sound: LessEnergySound"));
		Assert.Equal(0, Said("sound: MoreEnergySound"));
		Assert.True(Find("Level1/Buttons/UpButton").collider.enabled);
	}

	[Fact]
	public void StoppingShortOnTheFloorReplacesTheBall() {
		ToLevel1();
		// Rolling at speed 2 does not count as stopping; only speed 0 followed by 4 seconds makes
		// it a fail.
		Play("click Obstacle1", "at 8 -9 0", "speed 2", "hit Level1/Floor", "wait 0.1");
		Assert.Equal(0, Said("sound: MoreEnergySound"));
		Play("speed 0", "wait 4");
		Assert.Equal(1, Said("sound: MoreEnergySound"));
		Assert.Equal(0, Said("sound: LessEnergySound"));
		Near(new Vector3(-3, 1, 0), BallPosition);
		Assert.True(Find("Obstacle1").renderer.enabled);
	}

	[Fact]
	public void WinningResetsTheBallEnablesEveryRampAndWritesThePlayLog() {
		ToLevel1();
		// One Up click and one stop on the floor give the 1 and 1 that the log must show for level
		// 1.
		Play("click Level1/Buttons/UpButton", "click Obstacle1", "hit Level1/Floor", "wait 4");
		ClimbToTheWin();
		Camera camera = Find("MainCamera").camera;
		Near(Find("CamFinalPosition").transform.position, camera.transform.position);
		Assert.Equal(Ctrl.cameraSize[4], camera.orthographicSize);
		Near(new Vector3(-3, 1, 0), BallPosition);
		Assert.True(Find("Level3/Buttons/DownButton").collider.enabled);
		Assert.True(Find("Level1/Buttons/UpButton").collider.enabled);
		string file = Directory.GetFiles(logFolder).Single();
		// The file name is four digits, then five groups of an underscore and two digits, then
		// ".log".
		Assert.Matches(@"\d{4}(_\d\d){5}\.log$", file);
		string log = File.ReadAllText(file);
		// Lines end in "\n" only, and the counts are written in Up, Down, Fail order for each
		// level.
		Assert.StartsWith("Level 1\nUp Button Count:\n1\nDown Button Count:\n0\nFail Count:\n1\nLevel 2\nUp Button Count:\n0\n", log);
		Assert.Contains("Level 3\n", log);
	}

	[Fact]
	public void FinalRunEndsInFireworksOrRunsTheWinAgain() {
		ToLevel1();
		ClimbToTheWin();
		Play("click Obstacle1");
		Assert.False(Find("Obstacle1").renderer.enabled);
		Play("hit Level2/Floor", "wait 8");
		// "enter win" is counted over the whole test, and the climb has already printed it once,
		// so each failed final run adds one more.
		Assert.Equal(2, Said("enter win"));
		Assert.True(Find("Obstacle1").renderer.enabled);
		Play("click Obstacle1", "enter FinalLoseZone", "wait 8");
		Assert.Equal(3, Said("enter win"));
		Near(new Vector3(-3, 1, 0), BallPosition);
		Play("click Obstacle1", "at 30 -30 0", "hit Level3/Obstacles", "wait 7");
		Assert.True(Find("Fireworks").renderer.enabled);
		// The camera ends one unit above the fireworks.
		Near(new Vector3(34, -29, 0), Find("Fireworks").transform.position);
		Camera camera = Find("MainCamera").camera;
		Near(new Vector3(34, -28, 0), camera.transform.position);
		Assert.Equal(Ctrl.cameraSize[5], camera.orthographicSize);
	}

	[Fact]
	public void AStarPlaysItsSoundAndHidesOnce() {
		// The second entry must neither play a sound nor change anything.
		Play("key Space", "wait 0.1", "enter Level1/Star/Shine", "enter Level1/Star/Shine");
		Assert.Equal(1, Said("sound: starSound"));
		Assert.False(Find("Level1/Star").renderer.enabled);
		Assert.False(Find("Level1/Star/Shine").renderer.enabled);
	}

	[Fact]
	public void RampsAndFloorsSetTheBallsAngularDrag() {
		ToLevel1();
		Rigidbody ball = Find("Ball").rigidbody;
		// Kept so that leaving the floor is checked against the stub's starting drag rather than a
		// fixed number.
		float drag = ball.angularDrag;
		Play("click Obstacle1", "speed 3", "hit Level1/rampHigh");
		Assert.Equal(Find("Level1/rampHigh").GetComponent<MaterialAngularDrag>().targetAngularDrag, ball.angularDrag);
		Play("leave Level1/rampHigh", "hit Level1/Floor", "wait 0.04");
		Assert.Equal(20f, ball.angularDrag);
		Assert.True(Find("Level1/Floor").GetComponent<MaterialAngularDrag>().ifOnFloor);
		// The same floor contact at speed 1 raises the drag from 20 to 1000.
		Play("speed 1", "wait 0.04");
		Assert.Equal(1000f, ball.angularDrag);
		Play("leave Level1/Floor");
		Assert.False(Find("Level1/Floor").GetComponent<MaterialAngularDrag>().ifOnFloor);
		Assert.Equal(drag, ball.angularDrag);
	}
}
