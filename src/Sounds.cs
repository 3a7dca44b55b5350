/*
 * Plays the game's sound effects and ambient music through two AudioSources assigned in the
 * inspector. Effects play as one-shots on source and are skipped while the user's soundsOff flag
 * is set. The background clip only starts while musicOff is clear. Guitar phrases run on an Invoke
 * chain that reschedules itself: playAmbience starts it, and stopAmbience ends it by clearing the
 * loop flag. loadGuitars picks the group of three clips the phrases come from.
 */
using System;
using UnityEngine;
public class Sounds : MonoBehaviour
{
	public AudioClip click;
	public AudioClip gameOver;
	public AudioClip gameOverHighscore;
	public AudioClip accelerate1;
	public AudioClip accelerate2;
	public AudioClip accelerate3;
	public AudioClip accelerate4;
	public AudioClip accelerate5;
	public AudioClip drop1;
	public AudioClip drop2;
	public AudioClip drop3;
	public AudioClip drop4;
	public AudioClip drop5;
	public AudioClip tikkedi1;
	public AudioClip tikkedi2;
	public AudioClip tikkedi3;
	public AudioClip tikkedi4;
	public AudioClip tikkedi5;
	public AudioClip row1;
	public AudioClip row2;
	public AudioClip row3;
	public AudioClip row4;
	public AudioClip row5;
	public AudioClip blend1;
	public AudioClip blend2;
	public AudioClip blend3;
	public AudioClip blend4;
	public AudioClip move1;
	public AudioClip move2;
	public AudioClip move3;
	public AudioClip move4;
	public AudioClip move5;
	public AudioClip stop1;
	public AudioClip stop2;
	public AudioClip singlesquare;
	public AudioClip doublesquare;
	public AudioClip startsquare;
	public AudioClip levelup1;
	public AudioClip levelup2;
	public AudioClip levelup3;
	public AudioClip levelup4;
	public AudioClip levelup5;
	public AudioClip morph;
	/// <summary>
	/// Laid out in groups of three consecutive clips; group n uses entries 3n to 3n+2.
	/// </summary>
	public AudioClip[] guitars;

	public AudioSource source, background;

	private int guitarsIndex = 0; // which group it's using
	/// <summary>
	/// Starts at 0, so the first phrase drawn from group 0 is never clip 0.
	/// </summary>
	private int lastGuitar;
	/// <summary>
	/// Stays null until a phrase has played; stopAmbience checks it before stopping source.
	/// </summary>
	private AudioClip lastGuitarSound = null;
	private bool shouldLoopGuitars = false;
	private int codeSound = 0;
    /// <summary>
    /// When music is off this runs stopAmbience instead, so calling it also shuts down ambience
    /// that is already playing.
    /// </summary>
    public void playAmbience()
	{
		if (!Singleton<User>.Instance.musicOff)
		{
			background.Play();
			playGuitars (true);
		}
		else
		{
			stopAmbience ();
		}
	}

	public void stopAmbience()
	{
		background.Stop();
		playGuitars (false);
		if (lastGuitarSound != null) {
			source.Stop ();
		}
	}

	/// <summary>
	/// Indexes outside 0 to 5 are ignored and the current group is kept.
	/// </summary>
	public void loadGuitars(int index)
	{
		if (index >= 0 && index <= 5) {
			guitarsIndex = index;
		}
	}

	public void playGuitars(bool loop)
	{
		// Only the first request schedules a loop, and it cancels a call still pending from a loop
		// that was stopped, so timers never stack; the first phrase comes 10 to 39 seconds later.
		if (loop && !shouldLoopGuitars) {
			shouldLoopGuitars = loop;
			CancelInvoke ("loopGuitars");
			int rand = UnityEngine.Random.Range (0, 30);
			Invoke ("loopGuitars", rand + 10);
		}
		else {
			shouldLoopGuitars = loop;
		}
	}

	/// <summary>
	/// Invoked by name, so renaming it breaks both Invoke calls. Each run plays one phrase and,
	/// while looping is on, schedules the next one 30 to 59 seconds later, because integer
	/// Random.Range excludes its upper bound.
	/// </summary>
	public void loopGuitars()
	{
		playGuitar ();
		if (shouldLoopGuitars) {
			int rand = UnityEngine.Random.Range (0, 30);
			Invoke ("loopGuitars", 30 + rand);
		}
	}

	/// <summary>
	/// Redraws until the pick differs from the last one, so the same phrase never plays twice in a
	/// row; with guitarsIndex 2 the picks come from 6, 7 and 8.
	/// </summary>
	private void playGuitar()
	{
		int code = lastGuitar;
		while (code == lastGuitar) {
			code = UnityEngine.Random.Range (0, 3);
			code += (3 * guitarsIndex);
		}
		lastGuitarSound = guitars [code];
		playSound (lastGuitarSound, 0.2f);
		lastGuitar = code;
	}

	/// <summary>
	/// Codes 0 to 4 map to tikkedi1 to tikkedi5, and any other code falls back to tikkedi1;
	/// playDropForColor uses the same mapping.
	/// </summary>
	public void playTikkediForColor(int code)
	{
		float volume = 0.4f;
		switch (code) {
		case 0:
			playSound (tikkedi1, volume);
			break;
		case 1:
			playSound (tikkedi2, volume);
			break;
		case 2:
			playSound (tikkedi3, volume);
			break;
		case 3:
			playSound (tikkedi4, volume);
			break;
		case 4:
			playSound (tikkedi5, volume);
			break;
		default:
			playSound (tikkedi1, volume);
			break;
		}
	}

	public void playDropForColor(int code)
	{
		float volume = 0.3f;
		switch (code) {
		case 0:
			playSound (drop1, volume);
			break;
		case 1:
			playSound (drop2, volume);
			break;
		case 2:
			playSound (drop3, volume);
			break;
		case 3:
			playSound (drop4, volume);
			break;
		case 4:
			playSound (drop5, volume);
			break;
		default:
			playSound (drop1, volume);
			break;
		}
	}

	public void playBlend(int index) 
	{
		float volume = 0.45f;
		// Shifted to 1-based, so indexes 0 to 3 pick blend1 to blend4, and anything else,
		// including 4, plays blend1.
		index++;
		switch (index) {
		case 1:
			playSound (blend1, volume);
			break;
		case 2:
			playSound (blend2, volume);
			break;
		case 3:
			playSound (blend3, volume);
			break;
		case 4:
			playSound (blend4, volume);
			break;
		default:
			playSound (blend1, volume);
			break;
		}
	}

	public void playAccelerateForColor(int code)
	{
		float volume = 0.4f;
		// Out-of-range codes fall to the last clip rather than the first: code 2 gives
		// accelerate3, while 4, 7 or -5 give accelerate5. playMoveForColor behaves the same way.
		int index = code + 1;
		switch (index) {
		case 1:
			playSound (accelerate1, volume);
			break;
		case 2:
			playSound (accelerate2, volume);
			break;
		case 3:
			playSound (accelerate3, volume);
			break;
		case 4:
			playSound (accelerate4, volume);
			break;
		default:
			playSound (accelerate5, volume);
			break;
		}
	}

	public void playMoveForColor(int code)
	{
		float volume = 0.2f;
		int index = code + 1;
		switch (index) {
		case 1:
			playSound (move1, volume);
			break;
		case 2:
			playSound (move2, volume);
			break;
		case 3:
			playSound (move3, volume);
			break;
		case 4:
			playSound (move4, volume);
			break;
		default:
			playSound (move5, volume);
			break;
		}
	}

	public void playRow(int index)
	{
		float volume = 0.25f;
		// Indexes 0 to 3 pick row1 to row4, and every other index plays row5.
		index++;
		switch (index) {
		case 1:
			playSound (row1, volume);
			break;
		case 2:
			playSound (row2, volume);
			break;
		case 3:
			playSound (row3, volume);
			break;
		case 4:
			playSound (row4, volume);
			break;
		default:
			playSound (row5, volume);
			break;
		}
	}

	public void playLevelUp()
	{
		playSound (levelup5, 0.5f);
	}


	public void playGameOver(bool highscore = false)
	{
		if (highscore) {
			playSound (gameOverHighscore);
		} else {
			playSound (gameOver);
		}
	}

	public void playClick()
	{
		playSound (click);
	}

	public void playMorph()
	{
		playSound (morph);
	}

	public void playSinglesquare()
	{
		playSound (singlesquare);
	}

	public void playDoublesquare()
	{
		playSound (doublesquare);
	}

	public void playStop(bool upgraded = false)
	{
		if (upgraded) {
			playSound (stop1);
		} else {
			playSound (stop2);
		}
	}

	/// <summary>
	/// Every effect and guitar phrase goes through here, so soundsOff mutes them all, while the
	/// background source answers only to musicOff.
	/// </summary>
	private void playSound(AudioClip clip, float volume = 1)
	{
		if (!Singleton<User>.Instance.soundsOff) {
			source.PlayOneShot (clip, volume);
		}
	}
}
