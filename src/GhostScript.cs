/*
 * Moves the ghost between a hidden and a shown position in three modes, checked in this order:
 * moveUpFast, moveUp, moveDown. In moveUp its height follows the fraction of the round's time
 * already used. GameScript switches it to moveUpFast after a wrong key, and a collision sends it
 * back down in moveDown before moveUp resumes.
 */
using UnityEngine;

public class GhostScript : MonoBehaviour 
{
	public bool moveUp, moveDown, moveUpFast;
	public GameScript gameScript;

	public SpriteRenderer spriteRenderer;
	public Sprite sprite, hitSprite;

	public float lerpValue, lerpSpeed;
	public Vector3 hiddenPosition, shownPosition, currentPosition;

	// Use this for initialization
	void Start () 
	{
		moveUp = true;
		moveDown = false;
		hiddenPosition = new Vector3(0f,-4.87f,0f);
		shownPosition = new Vector3(0f,-0.85f,0f);
		lerpValue = 1f;
		lerpSpeed = 3f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (moveUpFast == true) 
		{
			lerpSpeed = 2f;
			lerpValue += lerpSpeed * Time.deltaTime;
			// lerpValue starts at 0 and gains 2 per second, so the ghost reaches shownPosition
			// after 0.5 s; Vector3.Lerp clamps values past 1.
			transform.position = Vector3.Lerp (currentPosition, shownPosition, lerpValue);
		}
		else if (moveUp == true) 
		{
			// With full time the ghost sits at hiddenPosition; with no time left it reaches
			// shownPosition.
			transform.position = Vector3.Lerp (hiddenPosition, shownPosition, 1f - gameScript.time / gameScript.maxTime);
		}
		else if (moveDown == true) 
		{
			// lerpValue falls from 1 at 3 per second, so the ghost sinks from where it was hit to
			// hiddenPosition in about a third of a second.
			lerpValue -= lerpSpeed * Time.deltaTime;
			transform.position = Vector3.Lerp (hiddenPosition, currentPosition, lerpValue);
			if (lerpValue <= 0.0f) 
			{
				moveDown = false;
				moveUp = true;
				lerpValue = 1f;
				spriteRenderer.sprite = sprite;
			}
		}
	}

	void OnCollisionEnter2D(Collision2D other)
	{
		spriteRenderer.sprite = hitSprite;
		moveDown = true;
		moveUp = false;
		currentPosition = transform.position;
		// The colliding object is hidden and moved back to its start height, so it can be
		// activated again for the next drop.
		other.gameObject.SetActive (false);
		other.transform.position = new Vector3 (0f, 2.37f, 0f);
		gameScript.audioSource.clip = gameScript.sfx [6];
		gameScript.audioSource.Play ();
	}
}
