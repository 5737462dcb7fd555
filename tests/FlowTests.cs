// Tests the game's flow through the running host (examples/Player): loader, title, bike select, race, stages, buttons, saved choices.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test runs the host on a script of semicolon-separated commands. The output echoes every
/// command on a line starting "&gt; ", so the text a `screen` prints runs up to the next such line.
/// </summary>
public class FlowTests
{
	/// <summary>
	/// Waits until the loader shows its start button, then clicks it: 512,200 lies inside the
	/// button's rect 384 168 256 64, which spans x 384–640 and y 168–232.
	/// </summary>
	const string ToTitle = "wait 9;click 512 200;wait 1;";
	/// <summary>
	/// The first space leaves the title for bike select; the second, a second later, picks the
	/// shown bike and starts the race.
	/// </summary>
	const string ToRace = "tap space;wait 1;tap space;";

	// Loader, title, bike select, a race where `up` is held only from 10 s after GO: the riders ahead ease off for the player,
	// who still ends 3rd (qualified); continued with space.
	static readonly Lazy<string> qualify = new Lazy<string>(() => Host.Run("wait 4;screen;wait 5;screen;click 512 200;wait 20;screen;"
		+ "tap space;wait 1;screen;tap right;wait 0.1;screen;tap left;wait 0.1;tap left;wait 0.1;screen;tap space;"
		+ "wait 2;screen;wait 6;screen;wait 6;screen;wait 2;screen;wait 9;press up;wait 6;screen;wait 35;screen;tap space;wait 3;screen"));

	// What each `screen` printed, in order.
	static string[] Screens(string output)
	{
		// Group 1 takes every line after a "> screen" line until a line that starts with "> ". The
		// lookahead stops the capture at the next echoed command, so each element holds one
		// screen's text only.
		return Regex.Matches(output, @"> screen\n((?:(?!> ).*\n)*)").Select(m => m.Groups[1].Value).ToArray();
	}

	static int Count(string text, string pattern) { return Regex.Matches(text, pattern).Count; }

	/// <summary>
	/// Returns the output from the first occurrence of the marker onward. If the marker is absent,
	/// IndexOf gives -1 and Substring throws, which fails the calling test.
	/// </summary>
	static string After(string output, string from) { return output.Substring(output.IndexOf(from, StringComparison.Ordinal)); }

	[Fact]
	public void LoaderStartButtonLoadsTheGame()
	{
		string[] s = Screens(qualify.Value);
		// Screen 0 is taken 4 s into loading, before the start button exists. Screen 1, at 9 s,
		// shows both the bar and the button.
		Assert.DoesNotContain("Start Button", s[0]);
		Assert.Contains("texture Loader Bar rect 312 288 400 24", s[1]);
		Assert.Contains("texture Start Button rect 384 168 256 64", s[1]);
		Assert.Contains("PRESS SPACE TO START", s[2]);
		Assert.Contains("sound Title Music time 20", s[2]);
		// The title shows eight bikes, each in a different skin.
		Assert.Equal(8, Regex.Matches(s[2], @"model Quad Bike\(Clone\) skin (Quad Skin \d)").Select(m => m.Groups[1].Value).Distinct().Count());
		// Takes only the output between the click and the next screen. Over those 20 s of title,
		// the trackside camera must switch node at least three times.
		string title = After(qualify.Value, "> click 512 200").Split("> screen")[0];
		Assert.True(Count(title, "setting node Trackside Camera") >= 3, title);
	}

	[Fact]
	public void TitleToBikeSelectToRaceStart()
	{
		string o = qualify.Value;
		string[] s = Screens(o);
		Assert.Contains("USE LEFT AND RIGHT ARROWS\nTO SELECT YOUR BIKE", s[3]);
		// One press of right moves skin 1 to skin 2. Two presses of left then go 2 → 1 → 8, so the
		// choice wraps below the first skin.
		Assert.Contains("model Select Bike(Clone) skin Quad Skin 1\n", s[3]);
		Assert.Contains("model Select Bike(Clone) skin Quad Skin 2\n", s[4]);
		Assert.Contains("model Select Bike(Clone) skin Quad Skin 8\n", s[5]);
		Assert.Contains("COMPETITION ONE\n\n100cc class\nOne lap\nFour competitors", s[6]);
		Assert.Equal(4, Count(s[6], "model Quad Bike"));
		// The bike chosen last, skin 8, is one of the four bikes in the race.
		Assert.Contains("model Quad Bike(Clone) skin Quad Skin 8\n", s[6]);
		Assert.Contains("Place third or better", s[7]);
		Assert.Contains("READY...", s[8]);
		Assert.Contains("\"GO!\"", s[9]);
		string intro = After(o, "SetFromTo Intro Cam Node 1 : Intro Cam Node 2");
		// Both markers are searched in the same substring, so the first intro camera pair must
		// come before the second.
		Assert.True(intro.IndexOf("SetFromTo Intro Cam Node 1 : Intro Cam Node 2") < intro.IndexOf("SetFromTo Intro Cam Node 3 : Intro Cam Node 4"));
		// The lazy match requires the tail camera to follow the last intro node, with any lines in
		// between.
		Assert.Matches(@"Target Name: Intro Cam Node 4\n(.*\n)*?Target Name: TailCamNode", intro);
	}

	[Fact]
	public void LateStartStillQualifiesForTheNextStage()
	{
		string o = qualify.Value;
		string[] s = Screens(o);
		// Screen 10 comes 6 s after `up` was first held, so the race is under way: it shows a
		// place and a nonzero speed on lap 1 of 1.
		Assert.Matches(@"label ""(1ST|2ND|3RD|4TH)""", s[10]);
		Assert.Matches(@"label ""LAP 1/1\n[1-9]\d*kph""", s[10]);
		Assert.Matches(@"RACE OVER!\n(1st|2nd|3rd) place!", o);
		Assert.Contains("Qualified for the 150cc cup!", o);
		Assert.DoesNotContain("Game Over", o);
		Assert.Contains("texture Continue Button", s[11]);
		Assert.Contains("sound Race Win Music", s[11]);
		// Space on the end screen continues to the second competition, which has five bikes
		// instead of four.
		Assert.Contains("COMPETITION TWO\n\n150cc class\nOne lap\nFive competitors", s[12]);
		Assert.Equal(5, Count(s[12], "model Quad Bike"));
	}

	// Toggles on the title; pause during the race start's messages; then a late start loses and the continue button goes back.
	[Fact]
	public void ButtonsToggle_AndALostRaceEndsTheGame()
	{
		// On the title, 900,730 toggles music and 950,730 toggles sound. During the race messages,
		// 1000,730 pauses and unpauses. Holding `up` only from 50 s after the start ends the race
		// in last place, and 512,120 clicks the continue button.
		string o = Host.Run(ToTitle + "click 900 730;wait 0.1;screen;click 900 730;click 950 730;wait 0.1;screen;click 950 730;wait 0.1;screen;"
			+ ToRace + "wait 3;click 1000 730;wait 6;screen;click 1000 730;wait 4.5;screen;wait 50;press up;wait 50;screen;click 512 120;wait 1;screen");
		string[] s = Screens(o);
		Assert.Contains("texture Music Off", s[0]);
		// With music off, the title music keeps playing at volume 0 rather than stopping.
		Assert.Matches(@"sound Title Music time [\d.]+ volume 0\n", s[0]);
		Assert.Contains("texture Music On", s[1]);
		Assert.Contains("texture Sound Off", s[1]);
		Assert.Contains("volume 0\n", s[1]);
		Assert.Contains("texture Sound On", s[2]);
		Assert.Contains("volume 1\n", s[2]);
		Assert.Contains("texture Pause On", s[3]);
		Assert.Contains("COMPETITION ONE", s[3]);
		// While paused, the race start music is muted and the competition message stays on screen.
		// After unpausing, the next message shows and the volume returns to 1.
		Assert.Matches(@"sound Race Start Music time [\d.]+ volume 0\n", s[3]);
		Assert.Contains("texture Pause Off", s[4]);
		Assert.Contains("Place third or better", s[4]);
		Assert.Matches(@"sound Race Start Music time [\d.]+ volume 1\n", s[4]);
		Assert.Contains("RACE OVER!\n4th place!", o);
		Assert.Contains("Game Over", o);
		Assert.DoesNotContain("Qualified", o);
		Assert.Contains("texture Continue Button", s[5]);
		Assert.Contains("sound Race Lose Music", s[5]);
		// After a lost race, continue leads back to the title instead of the next competition.
		Assert.Contains("PRESS SPACE TO START", s[6]);
		Assert.Contains("sound Title Music", s[6]);
	}

	// `c` cycles the race cameras and `-`/`=` move the quality; the next start (same prefs file) restores both.
	[Fact]
	public void CameraAndQualityChoicesAreKeptForTheNextStart()
	{
		// Both runs below read and write this one temporary prefs file. The finally block deletes
		// it even if an assertion fails.
		string prefs = Path.GetTempFileName();
		try
		{
			string o = Host.Run(ToTitle + ToRace + "wait 18;screen;tap c;wait 0.1;tap c;wait 0.1;tap c;wait 0.1;tap -;wait 0.1;tap -;wait 0.1;tap =;wait 0.6;screen", prefs);
			// Quality starts at 6 of 6. Two presses of `-` and one of `=` give 6 − 2 + 1 = 5.
			Assert.Contains("\"Q6/6", Screens(o)[0]);
			// Each tap of c switches to the next camera node in turn: boost, then tail, then boost
			// again.
			Assert.Matches(@"> tap c\n(.*\n)*?Target Name: BoostCamNode\n(.*\n)*?> tap c\n(.*\n)*?Target Name: TailCamNode\n(.*\n)*?> tap c\n(.*\n)*?Target Name: BoostCamNode", o);
			Assert.Contains("\"Q5/6", Screens(o)[1]);
			// A fresh run on the same prefs file reaches the race without pressing c or changing
			// quality.
			o = Host.Run(ToTitle + "screen;" + ToRace + "wait 16", prefs);
			Assert.Contains("\"Q5/6", Screens(o)[0]);
			// With the saved choice, the intro's last node hands over to the boost camera, not the
			// tail camera.
			Assert.Matches(@"Intro Cam Node 4\n(.*\n)*?Target Name: BoostCamNode", o);
		}
		finally { File.Delete(prefs); }
	}
}
