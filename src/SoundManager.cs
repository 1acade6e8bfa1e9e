/*
 * Makes the clips and audio sources set on this component available through static fields, copied
 * in Awake. PlayVoice and PlaySound then play a random clip from a given array as a one-shot on
 * the voice or effects source, so callers need no reference to the component. These static members
 * hold only what the latest Awake set, and calling the play methods before any Awake has run finds
 * no source.
 */
using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{//Penguin Sounds

	//SOUND

	public AudioSource voiceAudioSource;
	public AudioSource sfxAudioSource;
	public AudioSource loopAudioSource;
	
	public AudioClip[] shootSound;
	public AudioClip[] hitSound;
	public AudioClip[] splashSound;
	
	public AudioClip[] penguinIntroSound;
	public AudioClip[] penguinHit;
	public AudioClip[] penguinDeath;
	
	public AudioClip[] penguinAimSmackTalk;
	public AudioClip[] penguinHitSmack;
	public AudioClip[] penguinMissSmack;
	
	public AudioClip waterLoop;
	
	public static AudioClip[] ShootSound;
	public static AudioClip[] HitSound;
	public static AudioClip[] SplashSound;
	public static AudioClip WaterLoop;
	public static AudioClip[] PenguinIntroSound;
	public static AudioClip[] PenguinHit;
	public static AudioClip[] PenguinDeath;
	
	public static AudioClip[] PenguinAimSmackTalk;
	public static AudioClip[] PenguinHitSmack;
	public static AudioClip[] PenguinMissSmack;
	//SOUND GLOBAL LOCATION
	
	private static AudioSource VoiceAudioSource;
	private static AudioSource SFXAudioSource;
	public static AudioSource LoopAudioSource;
	

	/// <summary>
	/// Each Awake overwrites the static fields, so with several instances the last one to wake is
	/// used.
	/// </summary>
	void Awake ()
	{
		LoopAudioSource = loopAudioSource;
		VoiceAudioSource = voiceAudioSource;
		SFXAudioSource = sfxAudioSource;
		ShootSound = shootSound;
		HitSound = hitSound;
		SplashSound = splashSound;
		PenguinIntroSound = penguinIntroSound;
		PenguinHit = penguinHit;
		PenguinDeath = penguinDeath;
		PenguinAimSmackTalk = penguinAimSmackTalk;
		PenguinHitSmack = penguinHitSmack;
		PenguinMissSmack = penguinMissSmack;

	}
	
	/// <summary>Plays a random clip from the given set on the voice source.
	/// </summary>
	public static void PlayVoice (AudioClip[] clips)
	{
		// The int overload of Random.Range excludes its maximum, so any index can be chosen; an
		// empty array throws when indexed.
		VoiceAudioSource.PlayOneShot (clips [UnityEngine.Random.Range (0, clips.Length)]);
	}
	

	/// <summary>
	/// Same random choice as PlayVoice, but played on the effects source.
	/// </summary>
	public static void PlaySound (AudioClip[] clips)
	{
		SFXAudioSource.PlayOneShot (clips [UnityEngine.Random.Range (0, clips.Length)]);
	}
}
