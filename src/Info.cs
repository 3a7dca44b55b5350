using UnityEngine;

/// <summary>
/// The info screen. Opening it checks the premium purchase with the store: once owned, the
/// player is premium and ads go off.
/// </summary>
public class Info : MonoBehaviour {
	public const string premiumProductId = "premium";

	public Sounds sounds;
	public Ads ads;

	void Start() {
		transform.SetParent(null);
	}

	public void verifyPurchase() {
		if(Billing.isPurchased(premiumProductId)) {
			User.premium = true;
			ads.turnOff();
		}
	}

	public void close() {
		sounds.playClick();
		transform.SetParent(null);
	}
}
