/*
 * Plays layered music through three audio sources, one per intensity level, each holding one layer
 * of the active theme. One instance persists across scenes and later ones destroy themselves.
 * Theme changes either go through a coroutine that fades all sources out, swaps clips and fades
 * the current intensity layer in, or swap clips at once. Intensity requests from two players move
 * one step at a time, the higher one picks the audible layer, and Update runs the crossfade while
 * the crossfading flag is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds one theme's three clips: b plays on track 0, m on track 1 and t on track 2, which are
/// intensity levels 0, 1 and 2.
/// </summary>
[Serializable]
public class MusicTheme {
	public int id;
	public AudioClip b;
	public AudioClip m;
	public AudioClip t;

	public MusicTheme() {
		id = 0;
		b = null;
		m = null;
		t = null;
	}
}

public class MusicManager : MonoBehaviour {

	public static MusicManager inst;

	/// <summary>
	/// A volume rate per second, not a duration: Update crossfades at 0.25 per second and theme
	/// fades at 0.5, so fading from volume 1 takes 4 or 2 seconds.
	/// </summary>
	const float crossfadeDuration = 0.25f;

	//Music Settings	
	public List<MusicTheme> musicThemes = new List<MusicTheme>();
	public MusicTheme menuTheme = new MusicTheme();
	public MusicTheme dragonTheme = new MusicTheme();

	public int startTheme = 1;
	/// <summary>
	/// -2 means no theme yet, -1 the menu theme and 10 the dragon theme; other values index
	/// musicThemes.
	/// </summary>
	public int currentTheme = -2;

	public int currentIntensity;
	/// <summary>
	/// Stepped level per player, indexed 0 and 1; currentIntensity follows the larger of the two.
	/// </summary>
	public int[] cIntensity = new int[2];
	public AudioSource[] musicTracks;
	bool crossfading;

	/// <summary>
	/// Last applied music volume, compared each frame in Update to detect a setting change.
	/// </summary>
	float oldMusicVolume = -1f;
	int lastRandomTheme = -1;

	void Awake () {
		if (inst == null) {
			inst = this;
			DontDestroyOnLoad (this);                
		} else {
			Destroy (gameObject);
		}

		crossfading = false;
	}

	void Start() {
		oldMusicVolume = UserManager.master.s.volumeMusic;

		for (int i = 0; i < musicTracks.Length; i++) {
			musicTracks [i].volume = oldMusicVolume;
		}
	}

	public void SwitchIntensity(int nIntensity, int player) {
		if (currentTheme < 0) {
			return;
		}

		// Moves one step per call, so a request for 2 from level 0 needs two calls to arrive.
		if (cIntensity[player] < nIntensity) {
			cIntensity[player]++;
		} else if (cIntensity[player] > nIntensity) {
			cIntensity[player]--;
		}

		cIntensity[player] = UnityEngine.Mathf.Clamp (cIntensity[player], 0, 2);

		// During a crossfade the player's level is still stored, but the audible layer only
		// changes on a later call after the fade ends.
		if (crossfading) {
			return;
		}

		int nextMax = Mathf.Max (cIntensity [0], cIntensity [1]);
		if (nextMax != currentIntensity) {
			currentIntensity = nextMax;
			crossfading = true;
		}
	}

	public void PickRandomTheme() {
		int i = UnityEngine.Random.Range(0, musicThemes.Count);
		// Rerolls so the same theme is not picked twice in a row; with a single theme the repeat
		// is allowed, so the loop ends.
		while (i == lastRandomTheme && musicThemes.Count > 1) {
			i = UnityEngine.Random.Range (0, musicThemes.Count);
		}
		lastRandomTheme = i;

		StartCoroutine (SwitchThemeNow (i));
	}

	public void SwitchTheme(int newTheme, bool reStart = true) {
		StartCoroutine (SwitchThemeNow (newTheme, reStart));
	}

	IEnumerator SwitchThemeNow (int newTheme, bool reStart = true) {
		// Already on this theme: ends after one frame without touching the sources.
		if (currentTheme == newTheme) {
			yield return null;
			yield break;
		}

		//wait for crossfading
		while(crossfading)
			yield return null;

		//fade-out
		while (musicTracks [0].volume > 0f || musicTracks [1].volume > 0f || musicTracks [2].volume > 0f) {
			for (int i = 0; i < musicTracks.Length; i++) {
				musicTracks [i].volume = Mathf.Clamp(musicTracks [i].volume - Time.deltaTime * (crossfadeDuration*2f), 0f, UserManager.master.s.volumeMusic);
			}

			yield return null;
		}

		//reassign music themes
		if (newTheme > -1) {
			musicTracks [0].clip = musicThemes [newTheme].b;
			musicTracks [1].clip = musicThemes [newTheme].m;
			musicTracks [2].clip = musicThemes [newTheme].t;
		} else {
			musicTracks [0].clip = menuTheme.b;
			musicTracks [1].clip = menuTheme.m;
			musicTracks [2].clip = menuTheme.t;
		}
		currentTheme = newTheme;

		//reStart clips
		if (reStart) {
			for (int i = 0; i < musicTracks.Length; i++) {
				musicTracks [i].Play ();
			}
		}

		//fade-in
		while (musicTracks [currentIntensity].volume < UserManager.master.s.volumeMusic) {
			musicTracks [currentIntensity].volume = Mathf.Clamp(musicTracks [currentIntensity].volume + Time.deltaTime * (crossfadeDuration*2f), 0f, UserManager.master.s.volumeMusic);
			yield return null;
		}

		yield return null;
	}

	public void SwitchThemeQuick(int newTheme) {
		//mute all tracks
		for (int i = 0; i < musicTracks.Length; i++) {
			musicTracks [i].volume = 0f;
		}

		if (currentTheme != newTheme) {
			if (newTheme > -1) {
				musicTracks [0].clip = musicThemes [newTheme].b;
				musicTracks [1].clip = musicThemes [newTheme].m;
				musicTracks [2].clip = musicThemes [newTheme].t;
			} else {
				musicTracks [0].clip = menuTheme.b;
				musicTracks [1].clip = menuTheme.m;
				musicTracks [2].clip = menuTheme.t;
			}
			currentTheme = newTheme;
		}

		//trigger initial intensity state
		musicTracks [2].volume = UserManager.master.s.volumeMusic;
		musicTracks [2].Play ();
	}

	public void SwitchThemeMenu(bool forced = false) {
		if (currentTheme > -1 || forced) {
			oldMusicVolume = UserManager.master.s.volumeMusic;
			// Stops any running theme fade so it cannot overwrite the menu clips, and clears
			// crossfading so Update stops fading.
			StopAllCoroutines ();
			crossfading = false;
			currentTheme = -1;
			currentIntensity = 0;

			musicTracks [0].clip = menuTheme.b;
			musicTracks [1].clip = menuTheme.m;
			musicTracks [2].clip = menuTheme.t;

			for (int i = 0; i < musicTracks.Length; i++) {
				if (i == 0) {
					musicTracks [i].volume = UserManager.master.s.volumeMusic;
				} else {
					musicTracks [i].volume = 0f;
				}
				musicTracks [i].Play ();
			}
			uTools.Log ("Started Menu Music", Color.red);
		}
	}

	public void SwitchThemeDragon() {
		if (crossfading) {
			return;
		}

		currentTheme = 10;

		musicTracks [0].clip = dragonTheme.b;
		musicTracks [1].clip = dragonTheme.m;
		musicTracks [2].clip = dragonTheme.t;

		for (int i = 0; i < musicTracks.Length; i++) {
			if (i == 0) {
				musicTracks [i].volume = UserManager.master.s.volumeMusic;
			} else {
				musicTracks [i].volume = 0f;
			}
			musicTracks [i].Play ();
		}

		uTools.Log ("Started Dragon Music", Color.red);
	}

	float menuTimer = 0;

	void Update () {
		// Every branch below reads the music volume setting, so nothing runs while quitting or
		// before settings exist.
		if (GM.isQuitting || UserManager.master == null || UserManager.master.s == null) {
			return;
		}

		//handle transition fading
		if (crossfading) {
			for (int i = 0; i < musicTracks.Length; i++) {
				if (currentIntensity != i) {
					// Other layers fade down while the current one fades up; crossfading clears
					// once the current layer reaches the music volume.
					musicTracks [i].volume = Mathf.Clamp (musicTracks [i].volume - RealTime.deltaTime * (crossfadeDuration), 0f, UserManager.master.s.volumeMusic);
				} else {
					musicTracks [i].volume = Mathf.Clamp (musicTracks [i].volume + RealTime.deltaTime * (crossfadeDuration), 0f, 1f);

					if (musicTracks [i].volume >= UserManager.master.s.volumeMusic) {
						musicTracks [i].volume = UserManager.master.s.volumeMusic;
						crossfading = false;
					}
				}
			}
		}

		//check for volume change
		if (oldMusicVolume != UserManager.master.s.volumeMusic) {
			oldMusicVolume = UserManager.master.s.volumeMusic;

			for (int i = 0; i < musicTracks.Length; i++) {
				// Only the audible layer takes the new volume; silent layers stay at zero.
				if (currentIntensity == i) {
					musicTracks [i].volume = oldMusicVolume;
				}
			}
		}
	}
}
