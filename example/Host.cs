// The host program: plays Unity's part. It loads Scenes/Main, then reads one command a line from
// standard input and runs a frame after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host {
  public static void Main() {
    Start();
    string line;
    while ((line = Console.ReadLine()) != null) Run(line);
  }

  public static void Start() {
    Engine.LoadLevel("Main");
    Engine.Frame();
  }

  public static void Run(string line) {
    // Splits off only the first word, so arg keeps any inner spaces: "tap 3 4" gives the command
    // "tap" and the arg "3 4".
    string[] words = line.Trim().Split(new[] { ' ' }, 2);
    string arg = words.Length > 1 ? words[1] : string.Empty;
    try {
      switch (words[0]) {
        case "wait":
          // At 60 frames a second, "wait 0.5" gives 30, and the loop runs 29 frames because it
          // stops above 1; the frame at the end of Run makes the 30th. Any value under 2/60 s,
          // such as "wait 0.02", still costs that one frame.
          for (int i = (int) (float.Parse(arg, CultureInfo.InvariantCulture) * 60); i > 1; i--) Engine.Frame();
          break;
        case "click":
        case "dblclick":
          // Takes the first match in depth-first order over the scene roots, so with duplicate
          // names only that one is clicked, and a hidden control is never found.
          dfControl control = Visible().FirstOrDefault(c => c.name == arg);
          if (control == null) Console.WriteLine("No visible control named '" + arg + "'");
          else if (words[0] == "click") control.OnClick(new dfMouseEventArgs(control));
          else control.OnDoubleClick(new dfMouseEventArgs(control));
          break;
        case "key":
          // An unknown key name throws and is printed by the catch below. keysDown is cleared at
          // the end of the frame that Run runs next, so the key counts as pressed for that one
          // frame only.
          Input.keysDown.Add((KeyCode) Enum.Parse(typeof(KeyCode), arg));
          break;
        case "tap":
          // Needs two numbers separated by one space, and fewer throw into the catch below. Like a
          // key, the tap lasts for one frame only.
          float[] p = arg.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
          GUI.tap = new Vector2(p[0], p[1]);
          break;
        case "hold":
        case "release":
          // Unlike key and tap, the held state stays set across frames until a release.
          Input.mouseHeld = words[0] == "hold";
          break;
        case "show":
          foreach (dfControl c in Visible()) {
            string text = c is dfLabel ? ((dfLabel) c).Text : c is dfButton ? ((dfButton) c).Text : null;
            Console.WriteLine("  " + c.name + (text != null ? " \"" + text + "\"" : string.Empty) + " opacity " + c.Opacity.ToString(CultureInfo.InvariantCulture));
          }
          foreach (string drawn in GUI.drawn) Console.WriteLine("  GUI " + drawn);
          break;
        default:
          Console.WriteLine("Commands: wait S, click NAME, dblclick NAME, key NAME, tap X Y, hold, release, show");
          break;
      }
    } catch (Exception e) {
      Console.WriteLine(e);
    }
    // Runs even after an unknown or failing command, so every input line advances time by at least
    // one frame.
    Engine.Frame();
  }

  public static IEnumerable<dfControl> Visible() {
    // The root list is copied when Visible is called, and the rest is evaluated lazily as callers
    // enumerate it.
    return Engine.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<dfControl>()).Where(c => c.IsVisible);
  }
}
