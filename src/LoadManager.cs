/*
 * Static wrappers over Unity's SceneManager that load a scene by name and return the active
 * scene's name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class LoadManager : MonoBehaviour 
{
	
	public static void LoadScene(string scene)
	{
		SceneManager.LoadScene(scene);
	}

	public static string GetCurrentScene()
	{
		return SceneManager.GetActiveScene().name;
	}

}
