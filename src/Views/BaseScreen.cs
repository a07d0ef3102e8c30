/*
 * Base for the UI screens. The constructor loads a panel prefab named after the screen from
 * Resources, attaches it to Main.root and wires an optional "Back" button. ScreenManager drives
 * each screen through Enable/Disable, PositionContainer, LogView and virtual hooks that subclasses
 * override. Enable also shows or hides the ad banner per screen. DialogBox puts a modal yes/no
 * panel on top and sends back presses to its cancel action while it is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELGame;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Views {
  public abstract class BaseScreen {
    /// <summary>
    /// Static so every screen sees the same banner state, and show or hide is called only when that
    /// state changes.
    /// </summary>
    private static bool bannerIsShowing = false;

    public string containerName;
    protected string nameSuffix;
    public Action BackClick;
    public dfControl root;
    private bool dialogActive;
    public Action dialogNo;
    private readonly dfPanel _container;
    private bool cantCancel;
    IList<string> hideBannerOnScreens = new List<string>();

    protected BaseScreen(string containerName) {
      this.containerName = containerName;
      root = Main.root;
      _container = Object.Instantiate(Resources.Load<GameObject>("Views/" + containerName)).GetComponent<dfPanel>();
      _container.name = containerName;
      root.AddControl(container);
      PositionContainer();

      dfControl backButton = container.Find<dfControl>("Back");
      if (backButton != null) {
        backButton.Click += (control, args) => ExecuteBackClick();
      }
    }

    public void PositionContainer() {
      container.RelativePosition = Vector2.zero;
      container.Size = new Vector2(root.Width, root.Height);
    }

    public void LogView() {
      string name = containerName;
      name = name.Replace("Screen", string.Empty);
      // Example: "GameScreen" loses "Screen" to give "Game". The regex puts a space before each
      // run of capitals (" Game"), and Trim drops the leading one. With nameSuffix "3" the logged
      // view is "Game 3".
      name = Regex.Replace(name, "([A-Z]+)", " $1").Trim();
      if (nameSuffix != null) name = name + " " + nameSuffix;
      Debug.Log(name);
      LORVARELGame.instance.analytics.AppView(name);
    }

    public dfPanel container {
      get { return _container; }
    }

    public virtual void Update() {}

    public virtual void OnGUI() {}

    public virtual void FixedUpdate() {}

    public virtual void DeInit() {}

    public virtual void SizeChanged() {}

    public void Disable() {
      _container.gameObject.SetActive(false);
    }

    public void Enable() {
      _container.gameObject.SetActive(true);

      // This runs once the configuration and then the ads are available. Screens named in the
      // config list hide the banner, and any other screen shows it. Until the config supplies a
      // list, the list is empty and the banner is shown.
      LORVARELGame.instance.configuration.onSuccess(cfg => {
          cfg.underlying.optStringList("game.hide-banner-on-screens").each(a => hideBannerOnScreens = a);
          LORVARELGame.instance.ads.onSuccess(ads => {
            if (hideBannerOnScreens.Any(a => a == containerName)) {
              if (bannerIsShowing) {
                ads.hideBanner(); 
                bannerIsShowing = false; 
              }
            }
            else if (!bannerIsShowing) {
              ads.showBanner(); 
              bannerIsShowing = true; 
            }
          });
        }
      );
    }

    /// <summary>
    /// While a dialog is open, a back press cancels the dialog instead of leaving the screen. It
    /// does nothing when the dialog was opened with cantCancel.
    /// </summary>
    public void ExecuteBackClick() {
      if (dialogActive) {
        if (!cantCancel) dialogNo();
      }
      else {
        BackClick();
      }
    }

    /// <summary>
    /// A call made while a dialog is open is ignored. zindex 1000 keeps the modal above the
    /// screen's controls. cantCancel is stored in a field so ExecuteBackClick honours it too.
    /// </summary>
    public void DialogBox(string text, Action onYes = null, Action onNo = null, string yesText = "Yes", string noText = "No", bool cantCancel = false) {
      if (dialogActive) return;
      this.cantCancel = cantCancel;

      dfPanel modal = Object.Instantiate(Resources.Load<dfPanel>("Views/Dialog"));
      modal.zindex = 1000;
      root.AddControl(modal);
      modal.RelativePosition = Vector2.zero;
      modal.Size = new Vector2(root.Width, root.Height);

      modal.Find<dfLabel>("Text").Text = text;
      dfButton yes = modal.Find<dfButton>("Yes");
      dfButton no = modal.Find<dfButton>("No");
      yes.Text = yesText;
      no.Text = noText;
      var background = modal.Find<dfPanel>("Background");

      if (onYes != null) {
        yes.Click += (control, args) => {
          dialogActive = false;
          Object.Destroy(modal.gameObject);
          onYes();
        };
      }

      dialogNo = delegate {
        dialogActive = false;
        Object.Destroy(modal.gameObject);
        if (onNo != null) onNo();
      };
      if (!cantCancel) no.Click += (control, args) => dialogNo();

      if (!cantCancel) background.Click += (control, args) => dialogNo();

      dialogActive = true;
    }
  }
}
