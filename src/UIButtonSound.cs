/*
 * Plays the AudioSource on this same object whenever the pointer enters the element or is pressed
 * on it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class UIButtonSound : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler 
{
	public void OnPointerEnter(PointerEventData ped)
	{
		PlayMenuClip ();
	}

	public void OnPointerDown(PointerEventData ped)
	{
		PlayMenuClip ();
	}
		
	public void PlayMenuClip() 
	{   
		GetComponent<AudioSource> ().Play ();
	}
}
