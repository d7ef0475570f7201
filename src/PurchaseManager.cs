using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PurchaseManager : MonoBehaviour {

	public static PurchaseManager Instance;

	const string productId = "unlock";

	void Awake () {
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Unlock () {
		BillingService.Purchase(productId, BillingDone);
	}

	public void Restore () {
		BillingService.Restore(BillingDone);
	}

	// The menu disabled its buttons before asking; they come back whatever the answer.
	void BillingDone (bool paid) {
		if (paid) {
			ObscuredPrefs.SetBool("isUnlocked", true);
			ObscuredPrefs.Save();
		}
		UIUtility.ToggleButtons(true);
	}
}
