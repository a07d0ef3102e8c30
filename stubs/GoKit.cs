// Stand-in for GoKit: tweens of a target's named properties, run each frame by a Go object in the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only these two ease types exist here, while GoKit offers many more.
/// </summary>
public enum GoEaseType { Linear, SineInOut }

public class GoTweenConfig {
  internal List<KeyValuePair<string, object>> properties = new List<KeyValuePair<string, object>>();
  internal GoEaseType easeType;

  public GoTweenConfig floatProp(string propertyName, float endValue) { return Add(propertyName, endValue); }
  public GoTweenConfig position(Vector3 endValue) { return Add("position", endValue); }
  public GoTweenConfig rotation(Quaternion endValue) { return Add("rotation", endValue); }

  public GoTweenConfig setEaseType(GoEaseType easeType) {
    this.easeType = easeType;
    return this;
  }

  GoTweenConfig Add(string propertyName, object endValue) {
    properties.Add(new KeyValuePair<string, object>(propertyName, endValue));
    return this;
  }
}

public class GoTween {
  readonly object target;
  readonly float duration;
  readonly GoTweenConfig config;
  object[] startValues;
  float elapsed;
  public bool isComplete;

  internal GoTween(object target, float duration, GoTweenConfig config) {
    this.target = target;
    this.duration = duration;
    this.config = config;
  }

  // The start values are read on the first step; each step sets every property at the eased time.
  internal void Step(float deltaTime) {
    PropertyInfo[] props = config.properties.Select(p => target.GetType().GetProperty(p.Key)).ToArray();
    if (startValues == null) startValues = props.Select(p => p.GetValue(target)).ToArray();
    elapsed += deltaTime;
    float t = Math.Min(elapsed / duration, 1);
    isComplete = t >= 1;
    if (config.easeType == GoEaseType.SineInOut) t = (1 - (float) Math.Cos(Math.PI * t)) / 2;
    for (int i = 0; i < props.Length; i++) {
      object from = startValues[i], to = config.properties[i].Value;
      // Values are blended only as float or Vector3 here, and anything else is cast to Quaternion,
      // so GoKit's other property kinds, such as colors, have no counterpart.
      if (from is float) props[i].SetValue(target, (float) from + ((float) to - (float) from) * t);
      else if (from is Vector3) props[i].SetValue(target, Vector3.Lerp((Vector3) from, (Vector3) to, t));
      else props[i].SetValue(target, Quaternion.Lerp((Quaternion) from, (Quaternion) to, t));
    }
  }

  public IEnumerator waitForCompletion() {
    while (!isComplete) yield return null;
  }
}

public class Go : MonoBehaviour {
  static Go instance;
  readonly List<GoTween> tweens = new List<GoTween>();

  public static GoTween to(object target, float duration, GoTweenConfig config) {
    if (instance == null) instance = new GameObject { name = "GoKit" }.AddComponent<Go>();
    var tween = new GoTween(target, duration, config);
    instance.tweens.Add(tween);
    return tween;
  }

  void Update() {
    foreach (GoTween tween in tweens.ToArray()) {
      tween.Step(Time.deltaTime);
      if (tween.isComplete) tweens.Remove(tween);
    }
  }
}
