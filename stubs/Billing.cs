// Stand-in for the store's billing service: nothing is ever purchased here, so every product
// answers not purchased.
using UnityEngine;

public static class Billing {
	public static bool isPurchased(string productId) {
		Debug.Log("Billing: " + productId + " not purchased");
		return false;
	}
}
