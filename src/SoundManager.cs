/*
 * Keeps one persistent pair of audio sources: a looping music source and a one-shot effects
 * source, with volumes read from the PlayerPrefs keys the sliders write. Game code reaches it
 * through Ptr, which instantiates the SoundManager prefab from Resources when no instance has run
 * Awake yet. Effect methods play a fixed clip or pick one of several at random. Music methods swap
 * the clip on the music source and restart it.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{
	public AudioSource soundSource;
	public AudioSource musicSource;

	// MUSIC
	public AudioClip menuMusic;
	public AudioClip theme1Music, theme2Music, theme3Music, theme4Music, theme5Music;
	public AudioClip scoreMusic;
	
	// SOUNDS
	public AudioClip bubbleSound;
	public AudioClip starPowerupSound;
	public AudioClip icecream1Collect, icecream1_2Collect, icecream1_3Collect, icecream2Collect, icecream3Collect, keyCollect;
	public AudioClip checkpointHit;
	public AudioClip goalHit;
	public AudioClip jump1, jump2, jump3;
	public AudioClip death;
	public AudioClip enemyDeath;
	public AudioClip barrel;
	public AudioClip cannonBlast;
	public AudioClip bounce;
	public AudioClip bossDeath;
	public AudioClip powerupDisable;
	public AudioClip button1, button2;
	public AudioClip star1;
	public AudioClip star2;
	public AudioClip star3;
	
	/// <summary>
	/// Set by Awake, so any instance that wakes replaces the previous reference.
	/// </summary>
	private static SoundManager mPtr = null;

	void Awake () 
	{
		musicSource.loop = true;
		mPtr = this;
		UpdateSoundVolume();
		UpdateMusicVolume();
		// Survives scene loads, so volumes and playing music carry over between scenes.
		DontDestroyOnLoad(gameObject);
	}

	public static SoundManager Ptr()
	{
		if(mPtr == null)
		{
			// If the prefab is active, Awake runs during Instantiate and already sets mPtr, and
			// the next line sets it to the same component.
			GameObject soundManager = ((GameObject)Instantiate(Resources.Load("Prefabs/SoundManager", typeof(GameObject))));
			mPtr = soundManager.GetComponent<SoundManager>();
		}
		return mPtr;
	}

	public void ButtonSound()
	{
		// Random.Range with ints excludes the upper bound, so this yields 0 or 1 with equal
		// chance.
		int sound = Random.Range(0,2);
		if(sound == 0)
            soundSource.PlayOneShot(button1);
		else
			soundSource.PlayOneShot(button2);
	}
	
	public void BubbleSound()
	{
		soundSource.PlayOneShot(bubbleSound);
	}
    
    public void BossDeath()
    {
        soundSource.PlayOneShot(bossDeath);
    }
    public void ThunderSound(AudioClip clip)
    {
		soundSource.PlayOneShot(clip);
	}
	
	public void UpdateSoundVolume()
	{
		soundSource.volume = PlayerPrefs.GetFloat ("volume_sound", 0.5f);
	}
	
	public void UpdateMusicVolume()
	{
		// Music plays at three quarters of the saved level, so a stored 0.5 gives 0.375.
		musicSource.volume = PlayerPrefs.GetFloat ("volume_music", 0.5f) * 0.75f;
	}

	public void StarSound(int i)
	{
		// Any number other than 1 or 2, including 0, plays star3.
		if(i == 1) soundSource.PlayOneShot(star1);
		else if(i == 2) soundSource.PlayOneShot(star2);
		else soundSource.PlayOneShot(star3);
	}

	public void JumpSound()
	{
		int sound = Random.Range(0,3);
		if(sound == 0)
			soundSource.PlayOneShot(jump1);
		else if(sound == 1)
			soundSource.PlayOneShot(jump2);
		else
			soundSource.PlayOneShot(jump3);
	}
	
	public void BounceSound()
	{
		soundSource.PlayOneShot(bounce);
	}
	
	public void Icecream1Sound()
	{
		int sound = Random.Range(0,3);
		if(sound == 0)
            soundSource.PlayOneShot(icecream1Collect);
		else if(sound == 1)
			soundSource.PlayOneShot(icecream1_2Collect);
		else
			soundSource.PlayOneShot(icecream1_3Collect);
	}
	
	public void Icecream2Sound()
	{
		soundSource.PlayOneShot(icecream2Collect);
	}
	
	public void Icecream3Sound()
	{
		soundSource.PlayOneShot(icecream3Collect);
	}
	
	public void KeySound()
	{
		soundSource.PlayOneShot(keyCollect);
	}
	
	public void StarPowerupSound()
	{
		soundSource.PlayOneShot(starPowerupSound);
	}
	
	public void CheckpointSound()
	{
		soundSource.PlayOneShot(checkpointHit);
	}
	
	public void GoalSound()
	{
		soundSource.PlayOneShot(goalHit);
	}
	
	public void PlayerDeathSound()
	{
		soundSource.PlayOneShot(death);
	}
	
	public void EnemyDeathSound()
	{
		soundSource.PlayOneShot(enemyDeath);
	}
	
	public void BarrelSound()
	{
		soundSource.PlayOneShot(barrel);
	}
	
	public void CannonSound()
	{
		soundSource.PlayOneShot(cannonBlast);
	}
	
	public void PowerupDisableSound()
	{
		soundSource.PlayOneShot(powerupDisable);
	}
	
	public void StopMusic()
	{
        musicSource.Stop();
	}

	public void PlayThemeMusic()
	{
		// A theme outside 1–5 leaves the current clip in place, and that clip is then restarted.
		switch(LevelManager.currentTheme)
		{
		case 1:
			musicSource.clip = theme1Music;break;
		case 2:
			musicSource.clip = theme2Music;break;
		case 3:
			musicSource.clip = theme3Music;break;
		case 4:
			musicSource.clip = theme4Music;break;
		case 5:
			musicSource.clip = theme5Music;break;
		}
		musicSource.Play ();
	}
	
	public void ScoreMenuMusic()
	{
		musicSource.clip = scoreMusic;
		musicSource.Play();
	}
	
	public void PlayMenuMusic()
	{
		// Restarts only when another clip is set or playback has stopped, so repeated calls keep
		// the menu track playing without a restart.
		if(musicSource.clip != menuMusic || musicSource.isPlaying == false)
		{
			musicSource.clip = menuMusic;			
			musicSource.Play();
		}
	}
}
