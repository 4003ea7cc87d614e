/*
 * Registers one builder per scene. Each builder creates that scene's objects and sets the scripts'
 * fields directly, as the inspector would. The helpers make three things: a named object holding
 * one component under an optional parent, a labelled clickable Text with a click sound, and empty
 * assets known only by name. Register must run before the first frame, since a level load calls
 * SceneManager.scenes at the loaded index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game in a terminal: builds in code the objects of the three scenes (splash 0, menu 1,
/// game 2) as the Unity scenes hold them, and runs the engine stand-in's loop.
/// </summary>
public static class Program
{
	public static void Main ()
	{
		Register ();
		PlayerLoop.Run ();
	}

	public static void Register ()
	{
		// The array position is the level index: LoadLevel (0) builds Splash, 1 builds MainMenu
		// and 2 builds Game.
		SceneManager.scenes = new Action[] { Splash, MainMenu, Game };
	}

	static void Splash ()
	{
		new GameObject ("splash").AddComponent<SplashScript> ();
	}

	static void MainMenu ()
	{
		Menu menu = new GameObject ("menu").AddComponent<Menu> ();
		menu.gameObject.AddComponent<AudioSource> ().clip = Named<AudioClip> ("music");
		menu.menus = new GameObject ("menus");
		menu.highScore = Add<Text> ("highScore", menu.menus);
		// The stub loop presses the first active button whose object name starts with the typed
		// key, so buttons shown together need distinct first letters (s, c and e here).
		AddButton ("Start", menu.StartGame, menu.menus);
		AddButton ("Credits", menu.CreditsMenu, menu.menus);
		AddButton ("Exit", menu.ExitMenu, menu.menus);
		menu.credits = new GameObject ("credits");
		Add<Text> ("creditsText", menu.credits).text = "Credits";
		AddButton ("Back", menu.BackToMenu, menu.credits);
		// Hidden at start, so Back is neither drawn nor matched by a key until the credits are
		// shown.
		menu.credits.SetActive (false);
	}

	static void Game ()
	{
		GameScript game = new GameObject ("game").AddComponent<GameScript> ();
		game.audioSource = game.gameObject.AddComponent<AudioSource> ();
		// Each name becomes a new AudioClip of that name at the same index, so changing the order
		// changes which index gives which clip.
		game.sfx = Array.ConvertAll (new[] { "key", "lose", "highscore", "unused", "phrase", "wrong", "hit" }, Named<AudioClip>);
		game.canvas = Add<RectTransform> ("canvas", null);
		game.canvas.sizeDelta = new Vector2 (1280f, 720f);
		GameObject canvas = game.canvas.gameObject;
		game.textToType = Add<Text> ("textToType", canvas);
		game.scoreText = Add<Text> ("score", canvas);
		game.scoreText.text = "Score: 0";
		game.highScoreText = Add<Text> ("highScore", canvas);
		// The RectTransform is needed because Image.rectTransform reads it with GetComponent,
		// which gives null on an object holding only a plain Transform.
		game.timeBar = Add<RectTransform> ("timeBar", canvas).gameObject.AddComponent<Image> ();

		game.losePopUp = new GameObject ("losePopUp");
		game.losePopUp.transform.SetParent (game.canvas);
		game.losePopUpText = Add<Text> ("losePopUpText", game.losePopUp);
		game.losePopUpText.text = "Muahahahaha\n\nYou failed to keep\nthe ghost\nunsummoned!\n";
		AddButton ("Retry", game.retryGame, game.losePopUp);
		AddButton ("Quit", game.quitGame, game.losePopUp);
		game.losePopUp.SetActive (false);

		game.mantra = Add<RectTransform> ("mantra", canvas).gameObject;
		game.mantra.AddComponent<Text> ();
		game.mantra.AddComponent<MantraScript> ();
		game.mantra.SetActive (false);

		game.servant1Anim = Add<Animator> ("servant1", null);
		game.servant2Anim = Add<Animator> ("servant2", null);
		game.servant3Anim = Add<Animator> ("servant3", null);
		game.servant4Anim = Add<Animator> ("servant4", null);

		game.stone = Named<Sprite> ("stone");
		game.chicken = Named<Sprite> ("chicken");
		game.weighSprite = Add<SpriteRenderer> ("weighObject", null);
		game.weighSprite.sprite = game.stone;
		game.weighObject = game.weighSprite.gameObject;
		game.weighObject.transform.position = new Vector3 (0f, 2.37f, 0f);
		game.weighCollider = game.weighObject.AddComponent<BoxCollider2D> ();
		game.weighRigidbody = game.weighObject.AddComponent<Rigidbody2D> ();
		// Stays inactive until shown, and while inactive the loop keeps its fall speed at zero.
		game.weighObject.SetActive (false);

		GhostScript ghost = Add<GhostScript> ("ghost", null);
		ghost.gameScript = game;
		ghost.spriteRenderer = ghost.gameObject.AddComponent<SpriteRenderer> ();
		ghost.sprite = ghost.spriteRenderer.sprite = Named<Sprite> ("ghost");
		ghost.hitSprite = Named<Sprite> ("ghostHit");
		// This collider is what the falling weigh object's overlap test finds, so the ghost's
		// OnCollisionEnter2D gets called through it.
		ghost.gameObject.AddComponent<BoxCollider2D> ();
		game.ghostTransform = ghost.transform;
		game.ghostScript = ghost;
	}

	static T Add<T> (string name, GameObject parent) where T : Component, new ()
	{
		T component = new GameObject (name).AddComponent<T> ();
		component.transform.SetParent (parent?.transform);
		return component;
	}

	static void AddButton (string label, Action onClick, GameObject parent)
	{
		Text text = Add<Text> (label, parent);
		text.text = label;
		text.gameObject.AddComponent<Button> ().onClick = onClick;
		text.gameObject.AddComponent<AudioSource> ().clip = Named<AudioClip> ("click");
		text.gameObject.AddComponent<UIButtonSound> ();
	}

	/// <summary>
	/// Makes a fresh asset holding only a name; nothing is loaded, and the stub's AudioSource
	/// prints that name when played.
	/// </summary>
	static T Named<T> (string name) where T : UnityEngine.Object, new ()
	{
		return new T { name = name };
	}
}
