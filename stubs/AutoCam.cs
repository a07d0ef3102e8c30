// Stand-in for AutoCam of Unity's Standard Assets: each frame the camera rig moves to its target.
using UnityEngine;

public class AutoCam : MonoBehaviour {
  Transform target;

  public void SetTarget(Transform newTransform) { target = newTransform; }

  void Update() {
    if (target != null) transform.position = target.position;
  }
}
