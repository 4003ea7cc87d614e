/*
 * Plays the game through the stub loop by pressing one key per frame and stepping 1/60 s frames.
 * It then checks screen texts, save file bytes, sounds printed to the captured console and object
 * state. Each test registers the scenes and gets a fresh temporary save folder, and tests run one
 * at a time because the loop, input and console are static. Phrases are checked against
 * ListText.txt in blocks of twenty lines, one block per level.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests
{
	readonly StringWriter output = new StringWriter ();
	readonly string save;
	/// <summary>
	/// Split on '\n' alone, so any '\r' stays on a line; phrases are compared with these lines as
	/// they are, and TypePhrase trims the '\r' before typing.
	/// </summary>
	static readonly string[] lines = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Resources", "ListText.txt")).Split ('\n');

	public GameTests ()
	{
		Program.Register ();
		// A new empty folder for each test, so the menu finds no save at first.
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		save = Path.Combine (Application.persistentDataPath, "playerData.dat");
		Console.SetOut (output);
	}

	static void Wait (float seconds, Func<bool> until = null)
	{
		// Runs about seconds × 60 frames, stopping early once until returns true.
		for (float t = 0f; t < seconds && until?.Invoke () != true; t += 1f / 60f)
			PlayerLoop.Frame (1f / 60f);
	}

	static void Key (string text, KeyCode key = KeyCode.None)
	{
		PlayerLoop.Press (text, key);
		// One frame per key, because the loop takes at most one queued key per frame.
		PlayerLoop.Frame (1f / 60f);
	}

	/// <summary>
	/// Find sees only active objects, so a hidden name gives null and this throws.
	/// </summary>
	static T Find<T> (string name) => GameObject.Find (name).GetComponent<T> ();

	/// <summary>
	/// Counts the markers by splitting: two "(sound: key)" lines give three parts, so the result is
	/// 2.
	/// </summary>
	int Sounds (string clip) => output.ToString ().Split ("(sound: " + clip + ")").Length - 1;

	static GameScript StartGame ()
	{
		Application.LoadLevel (1);
		// The level loads, and its Start runs, inside the frames that follow LoadLevel, which is
		// why there are waits on both sides of pressing s for Start.
		Wait (0.1f);
		Key ("s");
		Wait (0.1f);
		return Find<GameScript> ("game");
	}

	// Types the phrase shown but for the CR that ends its line.
	static void TypePhrase (GameScript game)
	{
		foreach (char c in game.textToType.text.TrimEnd ('\r'))
			Key (c.ToString ());
	}

	[Fact]
	public void SplashOpensMenuAfterThreeSeconds ()
	{
		Application.LoadLevel (0);
		Wait (2.9f);
		Assert.Equal (0, Application.loadedLevel);
		Wait (0.2f);
		Assert.Equal (1, Application.loadedLevel);
	}

	[Fact]
	public void MenuCreatesSaveAndButtonsSoundAndWork ()
	{
		Application.LoadLevel (1);
		Wait (0.1f);
		Assert.Equal ("Beat This High Score : 0", Find<Text> ("highScore").text);
		Assert.Equal (BitConverter.GetBytes (0), File.ReadAllBytes (save));
		Assert.True (Find<AudioSource> ("menu").loop);
		Assert.Equal (1, Sounds ("music"));

		Key ("c");
		Assert.Null (GameObject.Find ("menus"));
		Assert.NotNull (GameObject.Find ("credits"));
		Assert.Equal (2, Sounds ("click"));
		Key ("b");
		Assert.NotNull (GameObject.Find ("menus"));
		Assert.Null (GameObject.Find ("credits"));
		// quit is static and Exit sets it, so clearing it first makes the check below prove that
		// this press set it.
		PlayerLoop.quit = false;
		Key ("e");
		Assert.True (PlayerLoop.quit);
		Key ("s");
		Wait (0.1f);
		Assert.Equal (2, Application.loadedLevel);
	}

	[Fact]
	public void SaveIsReadOrUnreadableSaveStartsAtZero ()
	{
		File.WriteAllBytes (save, BitConverter.GetBytes (7));
		Application.LoadLevel (1);
		Wait (0.1f);
		Assert.Equal ("Beat This High Score : 7", Find<Text> ("highScore").text);

		// Two bytes cannot hold an int, so the menu has to fall back to 0 and rewrite the save.
		File.WriteAllBytes (save, new byte[] { 1, 2 });
		Application.LoadLevel (1);
		Wait (0.1f);
		Assert.Equal ("Beat This High Score : 0", Find<Text> ("highScore").text);
		Assert.Equal (BitConverter.GetBytes (0), File.ReadAllBytes (save));
	}

	[Fact]
	public void TypingTurnsLettersGreenAndFinishedPhraseScores ()
	{
		GameScript game = StartGame ();
		string phrase = game.textToType.text;
		Assert.Contains (phrase, lines.Take (20));
		Key (phrase.Substring (0, 1));
		Assert.Equal ("<color=#BCFF00FF>" + phrase [0] + "</color>" + phrase.Substring (1), game.textToType.text);
		Assert.Equal (1, Sounds ("key"));
		Wait (1f);
		foreach (char c in phrase.Substring (1).TrimEnd ('\r'))
			Key (c.ToString ());
		Assert.Equal ("Score: 1", game.scoreText.text);
		Assert.Equal (1, Sounds ("phrase"));
		Assert.True (game.weighObject.activeSelf);
		// Output ends with the last "--\n", which leaves an empty final part, so [^2] is the last
		// complete screen.
		string screen = output.ToString ().Split ("--\n") [^2];
		Assert.Equal (2, screen.Split ('\n').Count (line => line == phrase));
		RectTransform left = Find<RectTransform> ("mantra");
		Assert.Equal (-400f, left.anchoredPosition.x);
		// Find returns the first active mantra, so hiding that one makes the second one the one
		// found.
		left.gameObject.SetActive (false);
		RectTransform mantra = Find<RectTransform> ("mantra");
		Assert.Equal (400f, mantra.anchoredPosition.x);

		Wait (0.6f);
		Assert.True (mantra.anchoredPosition.y > -5f);
		Assert.InRange (mantra.GetComponent<Text> ().color.a, 0.1f, 0.9f);
		Assert.NotEqual (phrase, game.textToType.text);
		Assert.Contains (game.textToType.text, lines.Take (20));
		Assert.InRange (game.time, 2.8f, 3f);
	}

	[Fact]
	public void LevelChangesEveryTenPhrasesAndStaysOnTheLast ()
	{
		GameScript game = StartGame ();
		var shown = new System.Collections.Generic.List<string> ();
		for (int i = 0; i < 55; i++)
		{
			string[] level = lines.Skip (Math.Min (i / 10, 4) * 20).Take (20).ToArray ();
			Assert.Contains (game.textToType.text, level);
			// No phrase may repeat within the current ten: for i = 13 the phrase is checked
			// against shown items 10 to 12.
			Assert.DoesNotContain (game.textToType.text, shown.Skip (i / 10 * 10));
			shown.Add (game.textToType.text);
			TypePhrase (game);
			Wait (0.6f);
		}
		Assert.Equal ("Score: 55", game.scoreText.text);
	}

	[Fact]
	public void CountdownRaisesGhostAndTimeOutLosesKeepingSave ()
	{
		File.WriteAllBytes (save, BitConverter.GetBytes (5));
		GameScript game = StartGame ();
		Wait (1f);
		// The countdown has not moved before the first key.
		Assert.Equal (3f, game.time);
		Key (game.textToType.text.Substring (0, 1));
		Wait (1.5f);
		float left = game.time / game.maxTime;
		Assert.InRange (left, 0.4f, 0.6f);
		// All derived from the time left: at left = 0.5 the bar is 640 wide with green 0.5 and red
		// 0.5, and the ghost sits at -4.87 + 2.01 = -2.86.
		Assert.Equal (left * 1280f, game.timeBar.rectTransform.sizeDelta.x, 3);
		Assert.Equal (left, game.timeBar.color.g, 3);
		Assert.Equal (1f - left, game.timeBar.color.r, 3);
		Assert.Equal (-4.87f + 4.02f * (1f - left), game.ghostTransform.position.y, 3);

		Wait (1.6f);
		Assert.True (game.servant4Anim.GetBool ("GameOver"));
		Wait (1f);
		Assert.NotNull (GameObject.Find ("losePopUp"));
		Assert.Equal (1, Sounds ("lose"));
		Assert.DoesNotContain ("highscore", game.losePopUpText.text);
		Assert.Equal (BitConverter.GetBytes (5), File.ReadAllBytes (save));
	}

	[Fact]
	public void WrongKeyLosesAtOnceButShiftDoesNot ()
	{
		GameScript game = StartGame ();
		string phrase = game.textToType.text;
		Key ("", KeyCode.LeftShift);
		Key ("");
		Key (phrase.Substring (0, 1));
		Assert.Equal (0, Sounds ("wrong"));

		Key ("#");
		Assert.True (Sounds ("wrong") > 0);
		Assert.Same (game.chicken, game.weighSprite.sprite);
		Assert.Contains ("<color=#FF2727FF>" + phrase [1] + "</color>", game.textToType.text);
		Wait (0.5f);
		Assert.Contains ("<color=#FF272700>" + phrase [1] + "</color>", game.textToType.text);
		// -4.87 + 4.02 × 1 = -0.85, which is the ghost height with no time left.
		Assert.Equal (-0.85f, game.ghostTransform.position.y, 3);
		Wait (1f);
		// The chicken dropped after a wrong key falls past the ghost without a hit sound.
		Assert.True (game.weighObject.transform.position.y < -5f);
		Assert.Equal (0, Sounds ("hit"));
	}

	[Fact]
	public void NewHighScoreIsSavedThenRetryAndQuit ()
	{
		GameScript game = StartGame ();
		TypePhrase (game);
		Wait (0.6f);
		Key ("#");
		Assert.True (game.servant1Anim.GetBool ("GameOver") && game.servant2Anim.GetBool ("GameOver") && game.servant3Anim.GetBool ("GameOver"));
		Assert.Null (GameObject.Find ("losePopUp"));
		Wait (1.1f);
		Assert.NotNull (GameObject.Find ("losePopUp"));
		Assert.Contains ("new highscore", game.losePopUpText.text);
		Assert.Equal (1, Sounds ("highscore"));
		// A score of 1 beat the empty save and is stored as the four bytes of int 1.
		Assert.Equal (BitConverter.GetBytes (1), File.ReadAllBytes (save));

		Key ("r");
		Wait (0.1f);
		GameScript again = Find<GameScript> ("game");
		Assert.NotSame (game, again);
		Assert.Equal ("Score: 0", again.scoreText.text);
		Key ("#");
		Wait (1.1f);
		Key ("q");
		Wait (0.1f);
		Assert.Equal ("Beat This High Score : 1", Find<Text> ("highScore").text);
	}

	[Fact]
	public void StoneHitsGhostWhichSinksAndTracksTimerAgain ()
	{
		GameScript game = StartGame ();
		GhostScript ghost = game.ghostScript;
		TypePhrase (game);
		Wait (3f, () => Sounds ("hit") > 0);
		Assert.Same (ghost.hitSprite, ghost.spriteRenderer.sprite);
		Assert.False (game.weighObject.activeSelf);
		Assert.Equal (2.37f, game.weighObject.transform.position.y);
		float hitY = ghost.transform.position.y;
		Wait (0.1f);
		Assert.True (ghost.transform.position.y < hitY);
		Wait (0.3f);
		Assert.Same (ghost.sprite, ghost.spriteRenderer.sprite);
		Assert.True (ghost.moveUp);
	}
}
