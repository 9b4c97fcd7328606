/*
 * Plays the game's sound effects through two AudioSources. Single clips go through PlaySound on
 * audioSource, while the battle and scout-flight loops take turns on the one loopAudioSource.
 * SetSFXVolume sets both sources to the same level, and Awake seeds it from the stored "sfx"
 * preference. battleLoopActive records that the loop source holds the battle clip, so the
 * flying-loop methods leave it alone and only StopBattleSound ends it.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	public AudioClip action_success;
	public AudioClip attack_initiated;
	public AudioClip reinforcements;
	public AudioClip zoom_in;
	public AudioClip zoom_out;
	public AudioClip mana_used;
    public AudioClip hero_recruit;
    public AudioClip login;
    public AudioClip tradeSent;
    public AudioClip tradeBought;
    public AudioClip messageIndication;
    public AudioClip rewardsAvailable;
    public AudioClip battleOngoing;
    public AudioClip incomingAttak;
    public AudioClip battleStartInOther;
    public AudioClip battleStartsSoon;
    public AudioClip ownTownScouted;
    public AudioClip birdScream;
    public AudioClip scoutFlyingLoop;

    private AudioListener audioListener;
	public AudioSource audioSource;
    public AudioSource loopAudioSource;
    private AudioSource audioSourceMusic;
    /// <summary>
    /// True from the moment BattleOngoing starts the battle clip until StopBattleSound stops it.
    /// FlyingLoop and StopFlyingLoop check it so the scout loop can neither start over nor cut off
    /// the battle loop.
    /// </summary>
    private bool battleLoopActive = false;

	
	// Use this for initialization
	void Awake () {
		audioListener = gameObject.GetComponent<AudioListener>();
        // The stored int becomes the float volume, so a stored 0 mutes both sources. Every play
        // method then does nothing, since each requires a volume above zero.
        SetSFXVolume(PlayerPrefs.GetInt("sfx", 1));
    }
	
	public void ActionSuccess()
	{
		PlaySound(action_success);
	}
	
	public void BattleStarted()
	{
		PlaySound(attack_initiated);
	}
	
	public void Reinforcements()
	{
		PlaySound(reinforcements);
	}
	
	public void ZoomIn()
	{
	}
	
	public void ZoomOut()
	{
	}
	
	public void ManaUsed()
	{
		PlaySound(mana_used);
	}
    public void HeroRecruit()
    {
        PlaySound(hero_recruit);
    }
    public void LoginSound()
    {
        PlaySound(login);
    }
    public void TradeSuccess()
    {
        PlaySound(tradeBought);
    }
    public void TradeSend()
    {
        PlaySound(tradeSent);
    }
    public void MsgIndication()
    {
        PlaySound(messageIndication);
    }
    public void RewardIndication()
    {
        PlaySound(rewardsAvailable);
    }

    public void IncomingAttack()
    {
        PlaySound(incomingAttak);
    }
    public void BattleInOtherTown()
    {
        PlaySound(battleStartInOther);
    }
    public void BattleStartsSoon()
    {
        PlaySound(battleStartsSoon);
    }
    public void Scouted()
    {
        PlaySound(ownTownScouted);
    }
    public void BirdScream()
    {
        PlaySound(birdScream);
    }

    public void BattleOngoing()
    {
        // Does nothing while the loop source plays anything, including the flying loop.
        if (!loopAudioSource.isPlaying)
        {
            // The cap to half volume stays on loopAudioSource after the clip ends, until
            // StopBattleSound restores the preference volume.
            if (loopAudioSource.volume > 0.5)
            {
                loopAudioSource.volume = 0.5f;
            }
            if (loopAudioSource.volume > 0.0f)
            {
                loopAudioSource.clip = battleOngoing;
                loopAudioSource.Play();
                battleLoopActive = true;
            }
        }
    }
    public void StopBattleSound()
    {
        if (loopAudioSource.isPlaying && battleLoopActive)
        {
            loopAudioSource.Stop();
            battleLoopActive = false;
            // Undoes the 0.5 cap from BattleOngoing. Because SetSFXVolume sets both sources,
            // audioSource is reset as well.
            SetSFXVolume(PlayerPrefs.GetInt("sfx", 1));
        }
    }
    public void FlyingLoop()
    {
        // Also don't play if we're playing the battle sound
        if (!loopAudioSource.isPlaying && !battleLoopActive && loopAudioSource.volume > 0.0f)
        {
            loopAudioSource.clip = scoutFlyingLoop;
            loopAudioSource.Play();
        }
    }
    public void StopFlyingLoop()
    {
        // The battleLoopActive check keeps this call from stopping the battle loop when it is the
        // clip playing.
        if (loopAudioSource.isPlaying && !battleLoopActive)
        {
            loopAudioSource.Stop();
        }
    }

    private void PlaySound(AudioClip sound)
	{		
		// Besides the null and mute checks, a sound is skipped while audioSource is still playing.
		// A second event arriving during an earlier clip therefore produces no sound.
		if (audioSource != null && audioSource.volume > 0.0f && !audioSource.isPlaying)
		{
			audioSource.PlayOneShot(sound);
		}
	}

    /// <summary>
    /// Called from Awake and StopBattleSound. Both sources always end up at the same level.
    /// </summary>
    public void SetSFXVolume(float vol)
    {
        audioSource.volume = vol;
        loopAudioSource.volume = vol;
    }
}
