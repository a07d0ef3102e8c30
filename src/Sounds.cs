/*
 * Plays sound effects and one looping background track from clips under Resources/Sounds, named by
 * the path constants below. LoadAudio caches each clip by its full path, and it widens the coin
 * constant to a randomly chosen numbered variant. PlaySound chooses a volume for each sound and
 * plays it once at the origin. PlayInBackground reuses one looping AudioSource and does not
 * restart a track that is already playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

// Sound string ID's
public class Sounds
{	
		//lists all prefix audio used in the project (based on the local folder databases)
		public const string AUDIO_WIN = "win loose/wind_chimes_2";
		public const string AUDIO_BUTTON = "button clicks/elastic_hair_band_drop_on_table_w2";
		public const string AUDIO_EAT = "mouse sounds/blood_splat";
		public const string AUDIO_ROTATE = "mouse sounds/mouse_squeak";
		public const string AUDIO_JUMP = "mouse sounds/comedy_twang_or_spring_5";
		public const string AUDIO_CUT = "mouse sounds/woosh_2";
		public const string AUDIO_LOSE = "mouse sounds/cartoon_mouse_laughter_version_2";
		public const string AUDIO_CAT = "mouse sounds/cat2";		
		public const string AUDIO_MOUSE_BACKGROUND = "mouse sounds/mouse sniff2";
		public const string AUDIO_COIN = "coins/c";
		public const string AUDIO_BACK1 = "main music/1/Monkeys Spinning Monkeys";
		public const string AUDIO_BACK2 = "main music/2/Sneaky Snitch";

		static AudioSource backgroundMusic;

		/// <summary>
		/// Keyed by the full "Sounds/..." path. A clip that Resources.Load could not find is cached
		/// as null and returned again on later calls.
		/// </summary>
		static Dictionary<string,AudioClip> audioClips=new Dictionary<string, AudioClip>();
		
		static string currentBackground = string.Empty;
		
		public static AudioClip LoadAudio(string name) {
				if(name==AUDIO_COIN) {
					// The int Range excludes the max, so the suffix is 1 to 7, for example
					// "coins/c3".
					name+=UnityEngine.Random.Range(1,8).ToString();
				}

				name="Sounds/"+name;

				if(!audioClips.ContainsKey(name))
				{
						audioClips[name]=Resources.Load<AudioClip>(name);
				}

						return audioClips[name];
		}
		
		//plays a sound with the given file string ID
		public static void PlaySound(string name){
			
			if(name == string.Empty)
				return;
		
			//get volume based on current sound
			float volume = 1.0f;
			
			switch(name){
			case AUDIO_WIN:
					volume = 0.65f;
				break;
			case AUDIO_JUMP:
				volume = 0.3f;
				break;
			case AUDIO_MOUSE_BACKGROUND:
				volume = 0.09f;
					break;
			case AUDIO_LOSE:
				volume = 0.75f;
				break;
			// This case matches because the coin suffix is only added later, inside LoadAudio.
			case AUDIO_COIN:
				volume = 0.2f;
				break;			
			case AUDIO_CUT:
				volume = 0.4f;
				break;
			}
				
			// When time scale is zero, it is raised to 0.01 only around the play call and then set
			// back to zero.
			bool paused = (Time.timeScale == 0);						
			if(paused) Time.timeScale = 0.01f;
			
			AudioSource.PlayClipAtPoint(LoadAudio(name), Vector3.zero, volume);
			
			if(paused) Time.timeScale = 0.0f;
		}
		
		
		public static void PlayInBackground(string name,float volume=0.7f) {
			// currentBackground starts empty, so the first non-empty name always loads.
			if(currentBackground==name) {
				return;
			}

			currentBackground=name;

			// Created lazily once and then reused. Only its volume and clip change between tracks.
			if(Sounds.backgroundMusic==null) {
				GameObject go=new GameObject();
				Sounds.backgroundMusic=go.AddComponent<AudioSource>();
				Sounds.backgroundMusic.loop=true;
			}

			Sounds.backgroundMusic.volume=volume;
			Sounds.backgroundMusic.clip=Resources.Load<AudioClip>("Sounds/"+name);
			Sounds.backgroundMusic.Play();
		}

}
