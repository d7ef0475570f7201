/*
 * Shows a sliding panel that signs the player in to or out of Google Play Games. Display wires the
 * close button, sets the sign-in button's action and texts from the current connection state, and
 * slides the panel in. Login subscribes a handler to the connection result and then connects. The
 * handler unsubscribes itself, and only in the main scene it saves pref flags and refreshes the
 * button, or shows an error text. Logout disconnects and stores a flag that turns off automatic
 * sign-in. Closing slides the panel away, re-enables the UI buttons and destroys the panel.
 */
using System.Collections;
using DG.Tweening;
using SA.Common.Pattern;
using UnityEngine;

public class LoginMenuController : MonoBehaviour
{
	public tk2dUIItem closeButton;
	public tk2dUIItem GPButton;
	public tk2dTextMesh GPButtonText;
	public tk2dTextMesh descText;

	public GameObject MenuParticlePrefab;

	public void Display ()
	{
		// Buttons call their handlers by method name through SendMessage, so Close, Login and
		// Logout must keep these exact names.
		closeButton.sendMessageTarget = gameObject;
		closeButton.SendMessageOnClickMethodName = "Close";	

		ToggleGPButton ();

		StartCoroutine(CoToggleMenu(true));	
	}

	private void ToggleGPButton()
	{
		// Both branches point the same button at this object and differ only in the method name
		// and the two texts, so the button always offers the opposite of the current state.
		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{		
			GPButton.sendMessageTarget = gameObject;
			GPButton.SendMessageOnClickMethodName = "Logout";	

			GPButtonText.SetText(LanguageManager.GetText("loginmenu.logout"));
			descText.SetText(LanguageManager.GetText("loginmenu.desc.logout"));
		}
		else
		{
			GPButton.sendMessageTarget = gameObject;
			GPButton.SendMessageOnClickMethodName = "Login";

			GPButtonText.SetText(LanguageManager.GetText("loginmenu.login"));
			descText.SetText(LanguageManager.GetText("loginmenu.desc.login"));
		}
	}

	private void Close ()
	{
		StartCoroutine(CoToggleMenu(false));		
	}

	private void Logout()
	{		
		Singleton<GooglePlayConnection>.Instance.Disconnect();
		ToggleGPButton();

		// A later successful login in the result handler sets this flag back to false.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
	}

	public void Login ()
	{		
		// The handler is attached before Connect so it is in place when the result is raised, and
		// it removes itself on the first result it receives.
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		Singleton<GooglePlayConnection>.Instance.Connect();
	}

	void ActionConnectionResultReceived (GooglePlayConnectionResult result)
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		// Outside the main scene the result is dropped after unsubscribing, and no prefs or texts
		// change.
		if(LoadManager.GetCurrentScene() == "MainScene")
		{
			if(result.IsSuccess)
			{
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("authBefore", true);
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("androidDisableAutoLogin", false);
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

				ToggleGPButton();
			}
			else
			{
				print("ERROR: " + result.code.ToString());
				descText.SetText(LanguageManager.GetText("loginmenu.desc.error"));
			}
		}
	}

	// A result that arrives after the menu is gone finds no handler of it.
	void OnDestroy ()
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
	}

	private IEnumerator CoToggleMenu (bool display)
	{		
		if(display)
		{
			AudioController.Play("menuAppear");

			// Like the login request and username panels, this one adds no screen-ratio offset.
			transform.DOLocalMove(new Vector3(0, -(UIUtility.GetScreenHeight() / 2), 0), 0.3f, false).SetEase(Ease.InQuad);

			yield return new WaitForSeconds(0.3f);

			// The particle is created only after the 0.3 second wait that matches the slide-in
			// tween, then centred on the panel with sort order 101.
			SortingLayerExposed menuParticle = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			menuParticle.transform.parent = transform;
			menuParticle.transform.localPosition = Vector3.zero;
			menuParticle.UpdateOrder(101);
		}
		else
		{
			transform.DOLocalMove(new Vector3(0f, 2000f, 0f), 0.4f, false).SetEase(Ease.OutBack);

			// The wait of 0.5 seconds is longer than the 0.4 second slide-out, so the panel is off
			// screen before it is destroyed.
			yield return new WaitForSeconds(0.5f);

			UIUtility.ToggleButtons(true);
			Destroy(gameObject);
		}
	}
}
