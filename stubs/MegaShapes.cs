// Stand-in for MegaShapes: a closed path through its knots (its child objects), and a loft whose road
// mesh is renderer work, so its rebuild only records that it ran.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MegaShape : MonoBehaviour {
  List<Vector3> Knots() { return transform.children.Select(k => k.position).ToList(); }

  public float GetCurveLength(int curve) {
    List<Vector3> knots = Knots();
    return knots.Select((k, i) => Vector3.Distance(k, knots[(i + 1) % knots.Count])).Sum();
  }

  // The point at alpha (0..1) of the length along the closed path.
  public Vector3 InterpCurve3D(int curve, float alpha, bool type) {
    List<Vector3> knots = Knots();
    float left = (alpha - Mathf.FloorToInt(alpha)) * GetCurveLength(curve);
    for (int i = 0; ; i = (i + 1) % knots.Count) {
      Vector3 a = knots[i], b = knots[(i + 1) % knots.Count];
      float segment = Vector3.Distance(a, b);
      if (left <= segment) return Vector3.Lerp(a, b, segment == 0 ? 0 : left / segment);
      left -= segment;
    }
  }
}

public class MegaShapeLoft : MonoBehaviour {
  public bool rebuilt;
  public void Rebuild() { rebuilt = true; }
}
