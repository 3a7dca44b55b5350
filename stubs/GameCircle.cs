// Stand-in for Amazon's GameCircle (GameCircleSocial, GameCircleManager), a sign-in and game
// service: plain, with the same behaviour as the Google Play Games stand-in.
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCircleSocial : SignInPlatform {
	public static readonly GameCircleSocial Instance = new GameCircleSocial();

	private GameCircleSocial() : base("GameCircle", true) {
	}
}

public class GameCircleManager : MonoBehaviour {
}
