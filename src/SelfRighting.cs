using UnityEngine;

/// <summary>
/// Puts the car back upright, keeping its heading, once it has been upside down for waitTime seconds.
/// </summary>
public class SelfRighting : MonoBehaviour
{
		public float waitTime = 3f;
		float lastUpright;

		void Start ()
		{
				lastUpright = Time.time;
		}

		void Update ()
		{
				if (transform.up.y > 0) {
						lastUpright = Time.time;
				} else if (Time.time > lastUpright + waitTime) {
						Vector3 forward = transform.forward;
						transform.rotation = Quaternion.LookRotation (new Vector3 (forward.x, 0, forward.z));
				}
		}
}
