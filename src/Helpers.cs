using System;
using System.Collections.Generic;
using UnityEngine;

public class Helpers
{
		static HashSet<dfButton> soundButtons = new HashSet<dfButton> ();

		/// <summary>
		/// The direct child of that name; a missing one throws, naming both.
		/// </summary>
		public static Transform FindSafe (Transform parent, string name)
		{
				Transform child = parent.Find (name);
				if (child == null)
						throw new Exception ("'" + parent.name + "' has no child '" + name + "'");
				return child;
		}

		public static void SetLocalZ (Transform t, float z)
		{
				Vector3 p = t.localPosition;
				p.z = z;
				t.localPosition = p;
		}

		public static void RebuildLofts (GameObject go)
		{
				foreach (MegaShapeLoft loft in go.GetComponentsInChildren<MegaShapeLoft> ())
						loft.Rebuild ();
		}

		/// <summary>
		/// Every button under root plays the click sound; each button is wired once.
		/// </summary>
		public static void GUIConfig (dfControl root)
		{
				foreach (dfButton button in root.GetComponentsInChildren<dfButton> ()) {
						if (soundButtons.Add (button))
								button.Click += (control, @event) => Sounds.PlaySound (Sounds.AUDIO_BUTTON);
				}
		}
}
