/*
 * Plays background music and sound effects from AudioSource lists, reading both volumes from
 * Document.Instance.Option on every use. Music changes cross-fade: Play_BGM moves the playing
 * source into PrevBG and starts the new one, and LateUpdate lowers PrevBG while raising CurrentBG
 * until the fade time runs out. An index of -1, or Util_Platform.IsMusicPlaying returning true,
 * fades out or stops the current track instead. While paused, Play_BGM does nothing, and unpausing
 * resumes the track after one second.
 */
using UnityEngine;
using System.Collections.Generic;

public class Manager_Sound : MonoBehaviour {

    public float Volume_BGM
    {
        get { return Document.Instance.Option.Volume_BGM; }
    }

    public float Volume_Effect
    {
        get { return Document.Instance.Option.Volume_Effect; }
    }
    public bool IsOff;

	public List<AudioSource> BGMs = new List<AudioSource>();
	public List<AudioSource> Effects = new List<AudioSource>();
	
	
	public AudioSource CurrentBG = null;
	public AudioSource PrevBG = null;
	
	/// <summary>
	/// FadeLeft counts down from FadeTime in seconds; their ratio is the share of volume still left
	/// on PrevBG.
	/// </summary>
	float FadeLeft = 0.0f;
	float FadeTime = 0.0f;
	
    public bool IsPauseBGM;
	#region Singleton Class: Manager_Sound
	private static Manager_Sound m_this = null;
	public static Manager_Sound Instance
	{
		get
		{
			return m_this;
		}
	}
	#endregion

    /// <summary>
    /// Focus and pause events both replay the current track; with index None (-1) this takes the
    /// fade-out path and stops the music.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
    {
        Play_BGM(CurrentBGMIndex);
    }

    void OnApplicationPause(bool isPause)
    {
        Play_BGM(CurrentBGMIndex);
    }

    public SOUND_BGM CurrentBGMIndex = SOUND_BGM.None;

    public void Play_BGM(int nIndex)
    {
        Play_BGM(nIndex, 1);
    }

    public void PauseBGM(bool isPause)
    {
        IsPauseBGM = isPause;

        // Any track still fading out is cut off immediately.
        if (PrevBG != null)
        {
            this.PrevBG.Stop();
            this.PrevBG = null;
        }

        if (isPause)
        {
            if (CurrentBG != null)
            {
                // Pause and UnPause are both skipped while the BGM volume is zero.
                if (Volume_BGM > 0f)
                    CurrentBG.Pause();
            }
        }
        else
        {
            if (CurrentBG != null)
                Invoke("Invoke_ResumeBGM", 1f);
        }
    }

    void Invoke_ResumeBGM()
    {
        if (CurrentBG != null && !IsPauseBGM)
        {
            if (Volume_BGM > 0f)
                CurrentBG.UnPause();
        }
    }

    public void Play_BGM(int nIndex, float fadeTime)
    {
        if (IsPauseBGM)
            return;

        if (nIndex == -1 || Util_Platform.IsMusicPlaying())
        {
            // With a positive fadeTime the current track becomes PrevBG and fades to silence in
            // LateUpdate; otherwise it stops at once.
            if (fadeTime > 0)
            {
                if (PrevBG != null)
                    PrevBG.Stop();
                this.PrevBG = CurrentBG;
                this.FadeTime = this.FadeLeft = fadeTime;

                this.CurrentBG = null;
            }
            else
            {
                if (CurrentBG != null)
                {
                    CurrentBG.Stop();
                    CurrentBG = null;
                }
            }

            return;
        }

        if (PrevBG != null)
        {
            this.PrevBG.volume = 0;
            this.PrevBG.Stop();
        }

        if (Volume_BGM <= 0f && CurrentBG != null)
        {
            CurrentBG.volume = 0;
        }

        // Asking for the track that is already current cancels any fade and sets full volume
        // instead of restarting it.
        if (CurrentBG == BGMs[nIndex])
        {
            this.PrevBG = null;
            this.FadeTime = this.FadeLeft = 0;
            this.CurrentBG = BGMs[nIndex];
            CurrentBG.volume = Volume_BGM;
            if (!CurrentBG.isPlaying)
                CurrentBG.Play();
        }
        else
        {
            this.PrevBG = CurrentBG;
            this.FadeTime = this.FadeLeft = fadeTime;
            // A fadeTime of 0 or less switches with no fade: the old track stops and the new one
            // starts at full volume.
            if (fadeTime <= 0 && PrevBG != null)
                PrevBG.Stop();

            this.CurrentBG = BGMs[nIndex];
            CurrentBG.volume = fadeTime > 0 ? 0 : Volume_BGM;
            
            CurrentBG.Play();
            CurrentBGMIndex = (SOUND_BGM)nIndex;
        }
    }

    public void SetBGMVolume()
    {
        if (CurrentBG != null)
            CurrentBG.volume = Document.Instance.Option.Volume_BGM;
    }

    public void Play_BGM(SOUND_BGM bgmIndex)
	{
        Play_BGM((int)bgmIndex, 1f);
	}
	
	public void Play_BGM(SOUND_BGM bgmIndex, float fadeTime)
	{
		Play_BGM((int)bgmIndex, fadeTime);
	}

    public void Play_Effect(int effectIndex, float fDelay)
    {
        if (effectIndex != -1)
        {
            if (Volume_Effect > 0f)
                Effects[effectIndex].mute = false;
            else
                Effects[effectIndex].mute = true;

            this.Effects[effectIndex].volume = Volume_Effect;
            // Play takes its delay in samples: fDelay 0.5 with a 44100 Hz clip gives 22050.
            this.Effects[effectIndex].Play((ulong)(fDelay * Effects[effectIndex].clip.frequency));
        }
    }

    public void Play_Effect(SOUND_EFFECT effectIndex, float fDelay)
    {
        Play_Effect((int)effectIndex, fDelay);
    }

    public void Play_Effect(int effectIndex)
    {
        // IsOff is checked only in this overload; the delayed and positional overloads do not read
        // it.
        if (IsOff)
            return;

        if (Volume_Effect.Equals(0f))
            return;

        this.Effects[effectIndex].volume = Volume_Effect;
        this.Effects[effectIndex].Play();
    }

	public void Play_Effect(SOUND_EFFECT effectIndex, Vector3 pos)
	{
		if (effectIndex == SOUND_EFFECT.None) return;

        if (Volume_Effect.Equals(0f))
            return;

        if (effectIndex != SOUND_EFFECT.None) this.Effects[(int)effectIndex].Play();
	}

    public void StopSound(SOUND_EFFECT effectIndex)
    {
        if (effectIndex != SOUND_EFFECT.None)
            Effects[(int)effectIndex].Stop();
    }

	void LateUpdate()
	{
		if (FadeLeft > 0)
		{
			// Once FadeLeft drops below zero the old track stops and FadeLeft is clamped to 0, so
			// the ratio becomes 0 and CurrentBG ends at full volume. With FadeTime 1, halfway
			// through gives a ratio of 0.5 and both tracks play at half of Volume_BGM.
			FadeLeft -= Time.deltaTime;
			if (FadeLeft < 0)
			{
				if (PrevBG != null)
					PrevBG.Stop();
				PrevBG = null;
				FadeLeft = 0;
			}
		
			float ratio = FadeLeft / FadeTime;
            if (PrevBG != null)
                PrevBG.volume = ratio * Volume_BGM;

            if (CurrentBG != null)
                CurrentBG.volume = (1 - ratio) * Volume_BGM;
		}
	}

	void Awake()
	{
        // A second instance leaves the first one as the singleton.
        if (Instance != null)
            return;
		m_this = this;
	}
}

public enum SOUND_BGM
{
    None = -1,
}

public enum SOUND_EFFECT
{
    None = -1,
}

public enum Type_Sound_Main
{
    Popup = 18,
    Popup_Close,
    Reward_Daily_B,
    Reward_Daily_C,
    Reward_Present,
    Reward_Present_Receive,
}

public enum SoundEffect
{
    Common_Tap = 24,
    menu_star_pop,
    menu_reward_in,
    menu_reward_last,
    main_game_clear,
}
