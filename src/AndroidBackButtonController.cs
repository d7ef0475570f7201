/*
 * Handles the back key (read as KeyCode.Escape) and keeps itself alive across scene loads. On each
 * key release it acts on the current scene. In the main scene it closes an open daily error or
 * daily result menu, or quits the app if neither is open. In the game scene it closes the pause
 * menu or leaves the result or odyssey menu, and pauses the game if none of these is open. Menus
 * are found by their object names.
 */
using UnityEngine;

public class AndroidBackButtonController : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Only these two scene names are handled, so in any other scene the key does nothing.
            switch (LoadManager.GetCurrentScene())
            {
                case "MainScene":

                    // The order of these checks sets which menu wins when several are open: the
                    // error menu comes before the result menu.
                    if (GameObject.Find("DailyErrorMenu"))
                    {
                        StartCoroutine(GameObject.Find("DailyErrorMenu").GetComponent<DailyErrorController>().CoToggleMenu(false));
                    }
                    else if (GameObject.Find("DailyResultMenu"))
                    {
                        StartCoroutine(GameObject.Find("DailyResultMenu").GetComponent<DailyResultMenuController>().CoToggle(false));
                    }
                    else
                    {
                        Application.Quit();
                    }
                    break;
                case "GameScene":
                    // The pause menu is checked first, so its close runs before any result or
                    // odyssey menu is considered.
                    if (GameObject.Find("PauseMenu"))
                    {
                        StartCoroutine(GameObject.Find("PauseMenu").GetComponent<PauseMenuController>().ToggleMenu(false));
                    }
                    else if (GameObject.Find("ResultMenu"))
                    {
                        GameObject.Find("ResultMenu").GetComponent<ResultMenuController>().Quit();
                    }
                    else if (GameObject.Find("OdysseeMenu"))
                    {
                        GameObject.Find("OdysseeMenu").GetComponent<OdyseeMenuController>().Quit();
                    }
                    else
                    {
                        GameController.Instance.uiController.Pause();
                    }
                    break;
            }
        }
    }
}
