/*
 * Runs one typing round. Start loads 100 phrases, 5 levels of 20, from a text resource and shows a
 * random phrase not yet seen on the current level. Each correct key moves a cursor along the
 * phrase, while a bar shrinks with the remaining time. A finished phrase scores a point, spawns
 * fading mantra copies and the weigh object, and after a half-second pause shows a new phrase and
 * refills the timer. A wrong key or a timeout ends the round; GhostScript reads time and maxTime
 * to rise as time runs out, and a new high score is saved through DataScript.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameScript : MonoBehaviour 
{
	public Text textToType;
	public Image timeBar;
	public RectTransform canvas;
	public Text scoreText;
	public Text highScoreText;

	public GameObject losePopUp;
	public Text losePopUpText;
	public GameObject mantra;

	public Animator servant1Anim;
	public Animator servant2Anim;
	public Animator servant3Anim;
	public Animator servant4Anim;

	public GameObject weighObject;
	public SpriteRenderer weighSprite;
	public BoxCollider2D weighCollider;
	public Rigidbody2D weighRigidbody;
	public Sprite stone;
	public Sprite chicken;

	public Transform ghostTransform;
	public GhostScript ghostScript;

	public AudioSource audioSource;
	public AudioClip[] sfx;

	private bool gameOver;
	private int success;
	private int level;
	private int randomText;
	private int currentTextIndex;
	private string[][] listText;
	private bool delayRunning;
	private bool startDelay;
	/// <summary>
	/// Public so GhostScript can read the fraction of time used.
	/// </summary>
	public float maxTime;
	public float time;
	private int score;
	private bool newHighscore;
	private List<int> appearedList;
	private GameObject mantraLeft, mantraRight;

	// Use this for initialization
	void Start () 
	{
		// The resource must hold at least 100 lines: line k goes to level k / 20, slot k % 20.
		listText = new string[5][];

		for (int i = 0; i < listText.Length; i++) 
		{
			listText [i] = new string[20];
		}
			
		TextAsset listTextAsset = (TextAsset)Resources.Load ("ListText");
		string[] listLine = listTextAsset.text.Split ("\n" [0]);

		int k = 0;
		for (int i = 0; i < listText.Length; i++) 
		{
			for (int j = 0; j < listText [i].Length; j++) 
			{
				listText [i] [j] = listLine [k++];
			}
		}

		// The timer stays frozen until the first key press clears startDelay.
		startDelay = true;

		level = 0;
		success = 0;
		score = 0;
		// DataScript.playerData must already be set, which happens when Menu.Start calls
		// DataScript.load.
		highScoreText.text = "High Score: " + DataScript.playerData.Highscore;
		maxTime = 3.0f;
		time = maxTime;
		// Bar width is the remaining fraction times the canvas width, so 1.5 s of 3 s gives half
		// the width, with a colour halfway between red and green.
		timeBar.rectTransform.sizeDelta = new Vector2 (time / maxTime * canvas.sizeDelta.x, timeBar.rectTransform.sizeDelta.y);
		timeBar.color = Color.Lerp (Color.red, Color.green, (time / maxTime));
		appearedList = new List<int> ();
		randomNewText (level);
	}

	// Update is called once per frame
	void Update () 
	{
		if (gameOver == true)
		{
			return;
		}

		if (Input.anyKeyDown && !delayRunning) 
		{			
			startDelay = false;
			// inputString holds everything typed this frame, so this matches only when exactly the
			// expected character was typed.
			if (Input.inputString == listText [level] [randomText] [currentTextIndex].ToString ()) 
			{
				// if user press the correct button
				currentTextIndex++;
				textToType.text = "<color=#BCFF00FF>" + listText [level] [randomText].Substring (0, currentTextIndex) + "</color>" + listText [level] [randomText].Substring (currentTextIndex);
				audioSource.clip = sfx [0];
				audioSource.Play ();

				// A phrase counts as done once every character except its last has been typed.
				if (currentTextIndex == listText [level] [randomText].Length-1)
				{
					audioSource.clip = sfx [4];
					audioSource.Play ();
					success++;
					score++;
					scoreText.text = "Score: " + score;
					currentTextIndex = 0;
					weighObject.SetActive (true);
					showMantra ();

					// Every 10 completed phrases moves to the next level, until the last one, where
					// play goes on.
					if (success >= 10)
					{
						if (level < listText.Length - 1) level++;
						success = 0;
						appearedList.Clear ();
					}
					// Runs after showMantra, so the mantra copies show the phrase just finished,
					// not the next one.
					StartCoroutine (newTextShowDelay ());
				}
			} 
			else if (Input.inputString != "" && !Input.GetKeyDown (KeyCode.LeftShift) && !Input.GetKeyDown (KeyCode.RightShift) && !Input.GetKeyDown (KeyCode.CapsLock) && !Input.GetKeyDown (KeyCode.LeftControl) && !Input.GetKeyDown (KeyCode.RightControl)) 
			{
				// if user press the wrong button
				audioSource.clip = sfx [5];
				audioSource.Play ();

				weighCollider.isTrigger = true;
				weighSprite.sprite = chicken;
				weighObject.SetActive (true);
				ghostScript.moveUpFast = true;
				ghostScript.lerpValue = 0f;
				ghostScript.currentPosition = ghostTransform.position;
				// Moves the cursor past the wrong character so textBlink can mark the character at
				// currentTextIndex-1 in red.
				currentTextIndex++;
				gameOver = true;
				StartCoroutine (textBlink ());
		
			}
		}

		// time bar mention
		if (!startDelay && !delayRunning && !gameOver) 
		{
			time -= Time.deltaTime;
			timeBar.rectTransform.sizeDelta = new Vector2 (time / maxTime * canvas.sizeDelta.x, timeBar.rectTransform.sizeDelta.y);
			timeBar.color = Color.Lerp (Color.red, Color.green, (time / maxTime));
		}

		// time out
		if (time <= 0.0f) 
		{
			gameOver = true;
		}

		// This block runs only in the frame gameOver becomes true, because every later Update
		// returns at the top.
		if (gameOver == true) 
		{
			StartCoroutine (showLosePopUp ());
			servant1Anim.SetBool ("GameOver", true);
			servant2Anim.SetBool ("GameOver", true);
			servant3Anim.SetBool ("GameOver", true);
			servant4Anim.SetBool ("GameOver", true);

			if (score > DataScript.playerData.Highscore) 
			{
				losePopUpText.text = "Muahahahaha\n\nYou failed to keep\nthe ghost\nunsummoned!\n\nBut at least u got a new highscore~\n";
				newHighscore = true;
				DataScript.playerData.Highscore = score;
				DataScript.save ();
			} 
			else 
			{
				audioSource.Play ();
			}
		}
	}

	private void randomNewText (int level)
	{
		// Random.Range with integers excludes the upper bound, giving slots 0 to 19.
		randomText = Random.Range (0, 20);
		// check the appeared index
		while (appearedList.Contains(randomText)) 
		{
			randomText = Random.Range (0, 20);
		}

		appearedList.Add (randomText);
		// The list is cleared once it reaches 20 entries, so at most 19 slots are ever excluded
		// and the loop above always finds a free one.
		if (appearedList.Count >= 20) 
		{
			appearedList.Clear ();
		}

		textToType.text = listText [level] [randomText];
	}

	IEnumerator newTextShowDelay ()
	{
		// delayRunning blocks both key input and the timer for the half-second pause.
		delayRunning = true;
		yield return new WaitForSeconds (0.5f);
		randomNewText (level);
		delayRunning = false;
		// reset the time bar
		time = maxTime;
	}

	IEnumerator textBlink ()
	{		
		// Runs until the scene is reloaded, toggling the wrong character between opaque and
		// transparent red every 0.5 s.
		while (true) 
		{
			textToType.text = "<color=#BCFF00FF>" + listText [level] [randomText].Substring (0, currentTextIndex-1) + "</color><color=#FF2727FF>" + listText [level] [randomText].Substring(currentTextIndex-1, 1) + "</color>" + listText[level][randomText].Substring(currentTextIndex);
			yield return new WaitForSeconds (0.5f);
			textToType.text = "<color=#BCFF00FF>" + listText [level] [randomText].Substring (0, currentTextIndex-1) + "</color><color=#FF272700>" + listText [level] [randomText].Substring(currentTextIndex-1, 1) + "</color>" + listText[level][randomText].Substring(currentTextIndex);
			yield return new WaitForSeconds (0.5f);
		}
	}

	IEnumerator showLosePopUp ()
	{			
		yield return new WaitForSeconds (1.0f);
		audioSource.clip = sfx [1];

		// The high-score clip replaces the normal losing clip when the score beat the saved
		// record.
		if (newHighscore == true) 
		{
			audioSource.clip = sfx [2];
		}			

		audioSource.Play ();
		losePopUp.SetActive (true);
	}

	/// <summary>
	/// Places two copies of the mantra prefab under the canvas at x = -400 and x = 400;
	/// MantraScript on each copy fades it out and destroys it.
	/// </summary>
	private void showMantra ()
	{
		mantraLeft = Instantiate (mantra);
		mantraRight = Instantiate (mantra);

		mantraLeft.transform.SetParent (canvas);
		mantraRight.transform.SetParent (canvas);

		mantraLeft.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-400f, -5f);
		mantraRight.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (400f, -5f);

		mantraLeft.GetComponent<RectTransform> ().localScale = new Vector2 (1f, 1f);
		mantraRight.GetComponent<RectTransform> ().localScale = new Vector2 (1f, 1f);

		mantraRight.transform.SetParent (canvas);

		mantraLeft.GetComponent<Text> ().text = listText [level] [randomText];
		mantraRight.GetComponent<Text> ().text = listText [level] [randomText];
	}

	public void retryGame()
	{
		Application.LoadLevel (Application.loadedLevel);
	}

	/// <summary>
	/// Loads scene index 1, the same scene SplashScript loads.
	/// </summary>
	public void quitGame()
	{
		Application.LoadLevel (1);
	}
}
