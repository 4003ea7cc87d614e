/*
 * Floats a UI text 100 units upward and fades its alpha from 1 to 0 over about one second,
 * stepping once per frame, then destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MantraScript : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		StartCoroutine (fadeOutMantra ());
	}

	IEnumerator fadeOutMantra ()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		Text text = GetComponent<Text>();

		Vector2 startPos = rectTransform.anchoredPosition;
		Vector2 targetPos = new Vector2(startPos.x, startPos.y + 100f);

		Color startColor = text.color;
		startColor.a = 1.0f;
		Color targetColor = text.color;
		targetColor.a = 0.0f;
		float lerpValue = 0.0f;
		float lerpSpeed = 1.0f;

		while (lerpValue < 1.0f) 
		{
			lerpValue += lerpSpeed * Time.deltaTime;
			rectTransform.anchoredPosition = Vector2.Lerp (startPos, targetPos, lerpValue);
			text.color = Color.Lerp (startColor, targetColor, lerpValue);
			// Yielding 0 waits exactly one frame before the next step.
			yield return 0;
		}

		Destroy (gameObject);
	}
}
