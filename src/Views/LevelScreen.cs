/*
 * Level picker. The constructor builds one numbered button per level. Init dims the buttons beyond
 * the unlocked count stored in PlayerPrefs and sets up the barn backdrop, which DeInit destroys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Views {
  public class LevelScreen : BaseScreen {
    private GameObject barn;
    private System.Action<int> onLevelSelect;

    private List<dfControl> buttons = new List<dfControl>();

    public LevelScreen() : base("LevelScreen") {
      dfPanel panel = container.Find<dfPanel>("Panel");

      for (int i = 1; i <= Main.totalLevels; i++) {
        dfControl button = ResourceLoader.Instantiate("Views/Button", panel.gameObject).GetComponent<dfControl>();
        button.Find<dfLabel>("Label").Text = i.ToString();
        button.zindex = i;
        // The button's name holds its level number, which the click handler parses back. Clicking
        // "4" passes 4, a 1-based level.
        button.name = i.ToString();

        button.Click += (dfControl control, dfMouseEventArgs @event) => onLevelSelect(int.Parse(control.name));
        buttons.Add(button);
      }
    }

    public BaseScreen Init(System.Action onBack, System.Action<int> onLevelSelect) {
      BackClick = onBack;
      this.onLevelSelect = onLevelSelect;

      // "Levels" is the count of unlocked levels and defaults to 1. With 3, buttons 1 to 3 are
      // fully opaque with labels, and the rest dim to 0.4 with hidden labels.
      int levels = PlayerPrefs.GetInt("Levels", 1);
      for (int i = 0; i < Main.totalLevels; i++) {
        if (i < levels) {
          buttons[i].Opacity = 1;
          buttons[i].Find("Label").enabled = true;
        }
        else {
          buttons[i].Opacity = 0.4f;
          buttons[i].Find("Label").enabled = false;
        }
      }

      Settings.RenderSettingsBarn();
      barn = ResourceLoader.Instantiate("Prefabs/Barn Scene");
      Main.lights.SetActive(false);

      return this;
    }

    public override void DeInit() {
      UnityEngine.Object.Destroy(barn);
    }
  }
}
