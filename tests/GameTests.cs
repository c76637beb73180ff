/*
 * The tests drive a Host through typed commands and compare chosen key=value pairs from the last
 * status line. xUnit makes a new instance for each test, so the field initializer starts every
 * test on scene 5, and the Host constructor clears the shared static engine state. The asserts pin
 * down the game's rules as the status line shows them: input timing, aiming and launching, wall
 * tones and colours, level changes, the killer, the ghost block and the retry button.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Each test plays the example's own level and frames through its typed commands.
public class GameTests {
	/// <summary>
	/// The first test shows the ball becomes pressable only after this wait.
	/// </summary>
	const string intro = "wait 1.1";
	static readonly string[] launch = { "touch began 0 0", "touch ended 0 0" };
	static readonly string[] fourWalls = { "hit top", "hit left", "hit bottom", "hit right" };
	/// <summary>
	/// Some tests replace this host with one on another scene.
	/// </summary>
	Host host = new Host ("5");

	// Runs the commands and gives the named pairs of the last status line.
	string Play (string keys, params string[] commands) {
		string status = "";
		foreach (var command in commands)
			status = host.Do (command);
		// Each pair is keyed by the text before '=' but keeps the whole "key=value", so the result
		// reads like the status line; an "unknown command" reply has none of the keys asked for,
		// so the lookup fails the test.
		var pairs = status.Split (' ').ToDictionary (pair => pair.Split ('=')[0]);
		// An empty key list gives an empty string, which lets Play just run the commands.
		return string.Join (" ", keys.Split (' ', System.StringSplitOptions.RemoveEmptyEntries).Select (key => pairs[key]));
	}

	/// <summary>
	/// The top wall stands for every wall when checking their colour.
	/// </summary>
	static Color WallColor () => GameObject.Find ("top").GetComponent<SpriteRenderer> ().color;

	[Fact]
	public void IntroShowsTheSceneAndTakesNoPressUntilTheBallHasFadedAndShrunk () {
		Assert.Equal ("canClick=false pos=0,0", Play ("canClick pos", "wait 0.5", "touch began 3 3", "touch ended 3 3"));
		Assert.Equal ("canClick=true text=5,0 ball=0,0.3", Play ("canClick text ball", intro));
	}

	[Fact]
	public void TouchPressPlacesAndResetsDragAimsReleaseLaunches () {
		// The second launch starts after this first one has cleared its wall and left the block.
		Play ("", intro, launch[0], launch[1], "hit top", "leave block", "wait 1");
		Assert.Equal ("pos=2,1 walls=- block=passable,0.4", Play ("pos walls block", "touch began 2 1", "wait 0.8"));
		Assert.Equal (new Color (1, 1, 1), WallColor ());
		// Dragging from (2,1) to (5,5) is an offset of (3,4), so the rotation is -36.87 degrees,
		// and the release below gives the unit direction (0.6,0.8) times speed 10, that is 6,8.
		Assert.Equal ("rot=-36.87 line=5,5", Play ("rot line", "touch moved 5 5"));
		Assert.Equal ("vel=6,8 tries=2 line=off", Play ("vel tries line", "touch ended 5 5"));
	}

	[Theory]
	[InlineData ("-5 0.3", "rot=90 line=-5,0")]
	[InlineData ("-5 -0.3", "rot=90 line=-5,0")]
	[InlineData ("5 0.3", "rot=-90 line=5,0")]
	[InlineData ("0.3 5", "rot=0 line=0,5")]
	[InlineData ("0.3 -5", "rot=-180 line=0,-5")]
	public void DragSnapsToAnAxisWithinSens (string point, string aim) {
		// An offset 0.3 off an axis snaps onto that axis, whichever side it falls.
		Assert.Equal (aim, Play ("rot line", intro, "touch began 0 0", "touch moved " + point));
	}

	[Fact]
	public void MousePlaysOnWebGL () {
		Assert.Equal ("pos=1,1 line=1,-5", Play ("pos line", "platform WebGLPlayer", intro, "mouse down 1 1", "mouse drag 1 -5"));
		// A straight-down drag at speed 10 releases at 0,-10.
		Assert.Equal ("vel=0,-10 tries=1", Play ("vel tries", "mouse up 1 -5"));
	}

	[Fact]
	public void AnotherPlatformTakesNoInput () {
		// On WindowsPlayer neither touches nor the mouse move or launch the ball.
		Assert.Equal ("pos=0,0 tries=0", Play ("pos tries", "platform WindowsPlayer", intro, launch[0], launch[1], "mouse down 2 1", "mouse up 2 1"));
	}

	[Fact]
	public void EachNewWallTurnsColourAndPlaysTheNextTone () {
		Assert.Equal ("walls=top sound=clip1", Play ("walls sound", intro, launch[0], launch[1], "hit top"));
		Assert.Equal ("walls=top,left sound=clip2", Play ("walls sound", "hit left"));
		Assert.Equal ("walls=top,left,bottom sound=clip3", Play ("walls sound", "hit bottom"));
		Play ("", "wait 0.8");
		// After 0.8 s the walls have taken the wallToColor set in BuildLevel.
		Assert.Equal (new Color (1, 0.5f, 0), WallColor ());
	}

	[Fact]
	public void RepeatedWallOrContactWhilePressingCountsNothing () {
		Assert.Equal ("walls=top sound=-", Play ("walls sound", intro, launch[0], launch[1], "hit top", "hit top"));
		Assert.Equal ("walls=- sound=-", Play ("walls sound", "touch began 0 0", "hit left"));
	}

	[Fact]
	public void FourthWallClearsTheLevelAndLoadsTheNext () {
		Play ("", new [] { intro }.Concat (launch).Concat (fourWalls.Take (3)).ToArray ());
		// The fourth distinct wall stops the ball, shows the next level number and saves progress
		// in PlayerPrefs.
		Assert.Equal ("canClick=false vel=0,0 text=6,0 sound=clip4", Play ("canClick vel text sound", "hit right"));
		Assert.Equal (("6", "yes"), (PlayerPrefs.GetString ("lastLevel"), PlayerPrefs.GetString ("5")));
		// Presses during the outro are ignored, and scene 6 loads only after a further 1.3 s.
		Assert.Equal ("scene=5 pos=0,0 ball=1,30", Play ("scene pos ball", "touch began 3 3", "touch ended 3 3", "wait 1.4"));
		Assert.Equal ("scene=6 canClick=true text=6,0", Play ("scene canClick text", "wait 1.3"));
	}

	[Theory]
	[InlineData ("22", "Donate")]
	[InlineData ("23", "Finish")]
	public void ClearingTheLastLevelsGoesOnWithEmptyText (string scene, string next) {
		host = new Host (scene);
		// The 2.7 s wait matches the 1.4 s plus 1.3 s outro traced in the test above.
		Assert.Equal ($"scene={next} text=,0", Play ("scene text", new [] { intro }.Concat (launch).Concat (fourWalls).Append ("wait 2.7").ToArray ()));
	}

	[Fact]
	public void BouncerPlaysTheBounceSound () {
		Assert.Equal ("walls=- sound=bounceClip", Play ("walls sound", intro, launch[0], launch[1], "hit bouncer"));
	}

	[Fact]
	public void KillerResetsTheTry () {
		Play ("", intro, launch[0], launch[1], "hit top", "leave block");
		Assert.Equal ("vel=0,0 walls=- line=off sound=killClip", Play ("vel walls line sound", "hit killer"));
		// After a kill the ball and the block return to their faded intro look.
		Assert.Equal ("ball=0,0.3 block=passable,0.4", Play ("ball block", "wait 0.8"));
		Assert.Equal (new Color (1, 1, 1), WallColor ());
		Assert.Equal ("pos=2,2", Play ("pos", "touch began 2 2"));
	}

	[Fact]
	public void GhostBlockIsPassableUntilTheBallLeavesIt () {
		Assert.Equal ("block=passable,0.4", Play ("block", intro));
		Assert.Equal ("block=solid,1", Play ("block", "touch began 0 0", "leave block", "wait 0.4"));
		Assert.Equal ("block=passable,0.4", Play ("block", "touch ended 0 0", "wait 0.6"));
		// Leaving the block while no press is held leaves it passable.
		Assert.Equal ("block=passable,0.4", Play ("block", "leave block", "touch began 0 0", "wait 0.6"));
	}

	[Theory]
	[InlineData ("5", false, "touch began 0 0", "retry=on,1")]
	[InlineData ("5", false, "hit killer", "retry=on,1")]
	[InlineData ("5", true, "touch began 0 0", "retry=off,0")]
	[InlineData ("5", true, "hit killer", "retry=off,0")]
	[InlineData ("Donate", false, "touch began 0 0", "retry=off,0")]
	[InlineData ("Finish", false, "touch began 0 0", "retry=off,0")]
	public void RetryShowsAtTenTries (string scene, bool activated, string command, string retry) {
		host = new Host (scene);
		GameObject.Find ("LevelText").GetComponent<menuControl> ().activated = activated;
		// Ten launches alone never show retry; the press or kill after them shows it only on a
		// numbered scene whose menu is not activated.
		Assert.Equal ("retry=off,0", Play ("retry", new [] { intro }.Concat (Enumerable.Repeat (launch, 10).SelectMany (c => c)).ToArray ()));
		Assert.Equal (retry, Play ("retry", command, "wait 1.6"));
	}
}
