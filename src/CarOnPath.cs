using UnityEngine;

/// <summary>
/// Drives the car along its spline from where it stands, offset on Z and facing along the path. It
/// speeds up while the mouse button (a touch) is held and slows down when released; each pass of the
/// finish point calls Finished.
/// </summary>
public class CarOnPath : MonoBehaviour
{
		public MegaShape spline;
		public float offset;
		public System.Action Finished;
		public float maxSpeed = 20f;
		public float acceleration = 10f;
		public float deceleration = 15f;
		float speed;
		float distance;
		float finishDistance;

		public void SetFinish (Vector3 point)
		{
				finishDistance = NearestDistance (point);
		}

		void Start ()
		{
				distance = NearestDistance (transform.position);
		}

		float NearestDistance (Vector3 point)
		{
				float length = spline.GetCurveLength (0), best = 0, bestDistance = float.MaxValue;
				for (float d = 0; d < length; d += 0.1f) {
						float away = Vector3.Distance (spline.InterpCurve3D (0, d / length, true), point);
						if (away < bestDistance) {
								bestDistance = away;
								best = d;
						}
				}
				return best;
		}

		void Update ()
		{
				float change = Input.GetMouseButton (0) ? acceleration : -deceleration;
				speed = Mathf.Clamp (speed + change * Time.deltaTime, 0, maxSpeed);
				if (speed == 0)
						return;

				float length = spline.GetCurveLength (0);
				float next = distance + speed * Time.deltaTime;
				bool passed = Mathf.FloorToInt ((next - finishDistance) / length) > Mathf.FloorToInt ((distance - finishDistance) / length);
				distance = next;

				Vector3 point = spline.InterpCurve3D (0, distance / length, true);
				transform.position = point + new Vector3 (0, 0, offset);
				transform.rotation = Quaternion.LookRotation (spline.InterpCurve3D (0, (distance + 0.5f) / length, true) - point);
				if (passed)
						Finished ();
		}
}
