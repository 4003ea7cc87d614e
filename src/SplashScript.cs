using UnityEngine;
using UnityEngine.SceneManagement;
public class SplashScript : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// Shows the splash for three seconds, then loads scene 1.
		Invoke ("loadMainMenu",3f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void loadMainMenu()
	{
		Application.LoadLevel(1);
	}
}
