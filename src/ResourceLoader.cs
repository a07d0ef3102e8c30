using UnityEngine;

/// <summary>
/// Instantiates a prefab from Resources, under the given parent when there is one.
/// </summary>
public class ResourceLoader
{
		public static GameObject Instantiate (string path, GameObject parent = null)
		{
				GameObject go = (GameObject)Object.Instantiate (Resources.Load<GameObject> (path));
				if (parent != null)
						go.transform.parent = parent.transform;
				return go;
		}
}
