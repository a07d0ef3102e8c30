// Stand-in for the maker's framework com.beltelor.LORVARELGame: the configuration read from config.json
// beside the program, and analytics and ads that are only printed (no real ads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  // Runs each callback now when done, else when it completes.
  public class Future<T> {
    bool done;
    T value;
    readonly List<Action<T>> callbacks = new List<Action<T>>();

    public void onSuccess(Action<T> callback) {
      if (done) callback(value);
      else callbacks.Add(callback);
    }

    internal void complete(T result) {
      value = result;
      done = true;
      foreach (Action<T> callback in callbacks) callback(result);
      callbacks.Clear();
    }
  }

  public class Option<T> {
    readonly bool defined;
    readonly T value;

    internal Option(bool defined, T value) {
      this.defined = defined;
      this.value = value;
    }

    public void each(Action<T> action) {
      if (defined) action(value);
    }
  }

  public class Config {
    readonly JsonElement json;

    internal Config(JsonElement json) { this.json = json; }

    // Follows a dotted key through nested objects.
    JsonElement? Get(string key) {
      JsonElement e = json;
      foreach (string part in key.Split('.'))
        if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(part, out e)) return null;
      return e;
    }

    internal Option<string> optString(string key) {
      JsonElement? e = Get(key);
      bool defined = e.HasValue && e.Value.ValueKind == JsonValueKind.String;
      return new Option<string>(defined, defined ? e.Value.GetString() : null);
    }

    public Option<IList<string>> optStringList(string key) {
      JsonElement? e = Get(key);
      bool defined = e.HasValue && e.Value.ValueKind == JsonValueKind.Array;
      return new Option<IList<string>>(defined, defined ? e.Value.EnumerateArray().Select(a => a.GetString()).ToList() : null);
    }
  }

  public class LORVARELLinks {
    public Option<string> moreGames, rate;
  }

  public class LORVARELConfig {
    public Config underlying;
    public LORVARELLinks links;

    internal LORVARELConfig(Config config) {
      underlying = config;
      links = new LORVARELLinks { moreGames = config.optString("links.moreGames"), rate = config.optString("links.rate") };
    }
  }

  public class LORVARELAnalytics {
    public void AppView(string name) { Debug.Log("Analytics view: " + name); }
    public void Event(string name, string value) { Debug.Log("Analytics event: " + name + ": " + value); }
  }

  public class LORVARELAds {
    internal bool bannerShown;

    public void showBanner() {
      bannerShown = true;
      Debug.Log("Ads: banner shown");
    }

    public void hideBanner() {
      bannerShown = false;
      Debug.Log("Ads: banner hidden");
    }

    public void showInterstitial() { Debug.Log("Ads: interstitial shown"); }
  }

  public class LORVARELGame {
    public static readonly LORVARELGame instance = new LORVARELGame();
    public readonly Future<LORVARELConfig> configuration = new Future<LORVARELConfig>();
    public readonly LORVARELAnalytics analytics = new LORVARELAnalytics();
    public readonly Future<LORVARELAds> ads = new Future<LORVARELAds>();
    readonly LORVARELAds adsShown = new LORVARELAds();

    // A missing config.json leaves the configuration pending.
    LORVARELGame() {
      ads.complete(adsShown);
      string file = Path.Combine(AppContext.BaseDirectory, "config.json");
      if (File.Exists(file)) configuration.complete(new LORVARELConfig(new Config(JsonDocument.Parse(File.ReadAllText(file)).RootElement)));
    }

    public static void OnGUI() {
      // The banner is only a label recorded in GUI.drawn over the bottom 90 pixels of the screen,
      // and no ad is fetched or displayed.
      if (instance.adsShown.bannerShown) GUI.Label(new Rect(0, Screen.height - 90, Screen.width, 90), "Banner ad");
    }
  }
}
