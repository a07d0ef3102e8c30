/*
 * Starts the game scene and moves the player between its screens. A coroutine builds the screen
 * manager on the UI root, loads the "Levels" scene additively, waits one frame, then gathers the
 * level objects and car prefabs before showing the start screen. Each To* method passes the other
 * To* methods into a screen's Init as callbacks, so screens move on by calling them. The highest
 * unlocked level is kept in PlayerPrefs under "Levels". Update, OnGUI and FixedUpdate forward to
 * the screen manager, which InitGUI creates before Load's first yield.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using com.beltelor.LORVARELGame;

public class Main : MonoBehaviour
{
		/// <summary>
		/// Slot i-1 holds Level_i, or null when that child is missing, so the list always has
		/// totalLevels entries.
		/// </summary>
		public static List<GameObject> levels;
		
		public const int GIFTIZ_MISSION_LEVEL = 3;
		private ScreenManager sm;
		static bool giftizMissionCompleted = false;
		public static int totalLevels = 9;
		public static dfPanel root;
		public static dfGUIManager manager;
		public static List<GameObject> cars;
		public static GameObject lights;
		public static int selectedCarId;
		
		void Start ()
		{
				StartCoroutine (Load ());
		}

		void InitGUI ()
		{
				manager = GameObject.Find ("UI Root").GetComponent<dfGUIManager> ();
				root = manager.gameObject.GetComponentInChildren<dfPanel> ();		
				sm = new ScreenManager (root);	
				sm.AddScreen (new Views.StartScreen ());
				sm.AddScreen (new Views.CarScreen ());
				sm.AddScreen (new Views.LevelScreen ());
				sm.AddScreen (new Views.GameScreen ());
		}

		void Initialize ()
		{
				Settings.RenderSettingsNormal ();
				
				//необходимо для дифироанции левой и правой ктнопок для сенсора (максимум два касание)
				Input.simulateMouseWithTouches = true;
		
				Transform levels_t = GameObject.Find ("Levels").transform;
				levels = new List<GameObject> ();
				for (int i = 1; i <= totalLevels; ++i) {
						string levelName = "Level_" + i;
						Transform t = levels_t.Find (levelName);
			
						GameObject go = null;
						if (t != null)
								go = t.gameObject;
			
						levels.Add (go);
						if (go != null) {
								go.SetActive (false);
						}
				}
				
				cars = Resources.LoadAll<GameObject> ("Cars").ToList ();

		}

		IEnumerator Load ()
		{
				InitGUI ();

				lights = GameObject.Find ("Lights");
				Application.LoadLevelAdditive ("Levels");
				
				// Waits one frame so the objects of the additively loaded Levels scene can be
				// found by Initialize.
				yield return null;
				Initialize ();
				
				ToStart ();
		}

		void ToStart ()
		{
				Views.StartScreen s = sm.GetScreen<Views.StartScreen> ();
				sm.ShowScreen (() => s.Init (ToCar));
		}

		void ToCar ()
		{
				Views.CarScreen s = sm.GetScreen<Views.CarScreen> ();
				
				sm.ShowScreen (() => s.Init (ToStart, ToLevel));
		}

		void ToLevel ()
		{
				Views.LevelScreen s = sm.GetScreen<Views.LevelScreen> ();
				
				sm.ShowScreen (() => s.Init (ToCar, ToGame));
		}

		void ToGame (int level)
		{
				int lvl = PlayerPrefs.GetInt ("Levels", 1);
				// Locked levels are ignored. After level 9 is completed the stored value becomes
				// 10, so "next" passes this check and the next test sends the player back to the
				// level screen.
				if (level > lvl) {
						return;
				}
				if (level > totalLevels) {
						ToLevel ();
						return;
				}
				
				Views.GameScreen s = sm.GetScreen<Views.GameScreen> ();
				// Callbacks in order: back to levels, completion, replay the same level, play the
				// next level.
				sm.ShowScreen (() => s.Init (level, 
						Main.selectedCarId, 
						ToLevel, 
						(seconds, coins) => LevelCompleted (level, seconds, coins),
						() => ToGame (level),
						() => ToGame (level + 1)));
		}

		void LevelCompleted (int level, int seconds, int coins)
		{
				int lvl = PlayerPrefs.GetInt ("Levels", 1);
				// Only raises the stored value. With 4 stored, finishing 2 keeps 4, and finishing
				// 4 stores 5.
				if (level >= lvl) {
						PlayerPrefs.SetInt ("Levels", level + 1);
				}
				
				// The flag is static and not saved, so the mission is reported at most once per
				// run.
				if (!giftizMissionCompleted && level >= GIFTIZ_MISSION_LEVEL) {
						GiftizBinding.missionComplete ();	
						giftizMissionCompleted = true;
				}
				
				
				LORVARELGame.instance.ads.onSuccess (ads => ads.showInterstitial ());

		}


		void Update ()
		{
				sm.Update ();
		}

		void OnGUI ()
		{			
				LORVARELGame.OnGUI ();
				sm.OnGUI ();
		}


		void FixedUpdate ()
		{
				sm.FixedUpdate ();
		}
		

}
