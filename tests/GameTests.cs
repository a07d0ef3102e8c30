/*
 * Drives the game end to end by typing commands into Host and then asserting on what it leaves
 * behind: captured console lines, visible controls, PlayerPrefs and engine state. Before each
 * test, the constructor resets the "Levels" pref, redirects Console into a fresh StringWriter and
 * boots Host. Do, Shown, Text, Find, Count and Views are small helpers that wrap command running,
 * control lookup and output scanning. Parallel runs are disabled because Console, PlayerPrefs,
 * Host and Engine.roots are shared static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.beltelor.LORVARELGame;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots Scenes/Main through the host, as `dotnet run --project example` does, and types its commands.
public class GameTests {
  /// <summary>
  /// xUnit builds a new instance for each test, so Count and Views only see output printed during
  /// the current test.
  /// </summary>
  readonly StringWriter output = new StringWriter();

  /// <summary>
  /// Console is redirected before Host.Start so the boot output, including the first "Start" view
  /// line, is captured. Tests that need other progress set "Levels" again after this runs.
  /// </summary>
  public GameTests() {
    PlayerPrefs.SetInt("Levels", 1);
    Console.SetOut(output);
    Host.Start();
  }

  static void Do(params string[] commands) {
    foreach (string command in commands) Host.Run(command);
  }

  /// <summary>
  /// Returns null when no visible control has the name, which lets tests use Assert.Null for hidden
  /// panels. If names repeat, the first match wins.
  /// </summary>
  static dfControl Shown(string name) { return Host.Visible().FirstOrDefault(c => c.name == name); }

  /// <summary>
  /// Throws NullReferenceException when the label is not shown, because casting null gives null and
  /// .Text is then read from it.
  /// </summary>
  static string Text(string name) { return ((dfLabel) Shown(name)).Text; }

  /// <summary>
  /// Returns the component from the first root that has one in its children; First throws if no
  /// root does.
  /// </summary>
  static T Find<T>() { return Engine.roots.Select(r => r.GetComponentInChildren<T>()).First(c => c != null); }

  /// <summary>
  /// Counts matching lines, not matches, so a line holding the text twice adds one.
  /// </summary>
  int Count(string printed) { return output.ToString().Split('\n').Count(l => l.Contains(printed)); }

  List<string> Views() {
    // 16 is the length of "Analytics view: ". Trim removes a trailing '\r', since the split is on
    // '\n' alone.
    return output.ToString().Split('\n').Where(l => l.StartsWith("Analytics view: ")).Select(l => l.Substring(16).Trim()).ToList();
  }

  /// <summary>
  /// Two seconds cover the camera flight, which the Play test shows ends between the first and
  /// second wait.
  /// </summary>
  static void ToLevels() { Do("click Play", "wait 2", "click Select"); }

  // Holds until the Finished panel shows; returns the lap label of each second.
  static List<string> Race() {
    var laps = new List<string>();
    Do("hold");
    // The 60-iteration cap stops a race that never finishes from hanging the test. The label is
    // read after each wait, so repeated lap values are expected and callers use Distinct.
    for (int i = 0; i < 60 && Shown("Finished Panel") == null; i++) {
      Do("wait 1");
      laps.Add(Text("Lap Label"));
    }
    Do("release");
    return laps;
  }

  [Fact]
  public void Start_BootsToTheStartScreen() {
    Assert.Equal(new[] { "Start" }, Views());
    Assert.NotNull(Shown("Play"));
    Assert.Equal(0.05f, RenderSettings.fogDensity);
    Assert.True(Main.lights.activeSelf);
    // Nine non-null level objects must be inactive at boot.
    Assert.Equal(9, Main.levels.Count(l => l != null && !l.activeSelf));
    Assert.Equal(2, Main.cars.Count);
  }

  [Fact]
  public void Play_FliesTheCameraToTheBarnUnderTheFadeThenOpensTheCarScreen() {
    Do("click Play", "wait 1");
    // After one second the car screen has not opened yet.
    Assert.Equal(new[] { "Start" }, Views());
    Do("wait 1");
    Vector3 barn = Resources.Load<GameObject>("Prefabs/Start Scene").transform.Find("Barn Position").position;
    Assert.Equal(barn.ToString(), Camera.main.transform.position.ToString());
    Assert.Equal(1, Main.root.Find("Fade").Opacity);
    Assert.Equal(new[] { "Start", "Car" }, Views());
    Assert.Contains("Sound elastic_hair_band_drop_on_table_w2 at volume 1", output.ToString());
  }

  [Fact]
  public void Cars_StepWithinTheCarsTurnAndSelectOpensTheLevels() {
    Do("click Play", "wait 2");
    // 0.4 opacity marks the arrow that can't step further. At the first car that is Prev, and
    // after two Next clicks it is Next.
    Assert.Equal(0.4f, Shown("Prev Car").Opacity);
    Transform car = Find<CarOnPath>().transform;
    Quaternion heading = car.rotation;
    Do("wait 1");
    Assert.NotEqual(heading, car.rotation);
    Do("click Next Car", "click Next Car");
    Assert.Equal(0.4f, Shown("Next Car").Opacity);
    Assert.Equal(1, Shown("Prev Car").Opacity);
    Do("dblclick Prev Car");
    // Prev is dim again, so the selection is back at the first car; one Next then gives id 1.
    Assert.Equal(0.4f, Shown("Prev Car").Opacity);
    Do("click Next Car", "click Select");
    Assert.Equal(1, Main.selectedCarId);
    Assert.Contains("Analytics event: Car selected: 1", output.ToString());
    Assert.Equal("Level", Views().Last());
  }

  [Fact]
  public void Levels_LockedOnesAreDimmedUnlabelledAndIgnored() {
    ToLevels();
    Assert.Equal(1, Shown("1").Opacity);
    Assert.True(Shown("1").Find("Label").IsVisible);
    Assert.Equal(0.4f, Shown("5").Opacity);
    Assert.False(Shown("5").Find("Label").IsVisible);
    Do("click 5");
    Assert.Equal("Level", Views().Last());
    Do("click 1");
    Assert.Equal("Game 1", Views().Last());
  }

  [Fact]
  public void Race_ThreeLapsWithCoinsThenTheFinishedPanelAndReplay() {
    ToLevels();
    Do("click 1", "wait 1");
    Transform car = Find<CarOnPath>().transform;
    Vector3 start = car.position;
    Do("wait 1");
    // The car stays put during the second after the level opens.
    Assert.Equal(start.ToString(), car.position.ToString());
    Assert.Equal(new[] { "Lap  1/3", "Lap  2/3", "Lap  3/3" }, Race().Distinct());
    // Each lap plays one sound at volume 0.2 and one fireworks burst, three of each.
    Assert.Equal(3, Count("at volume 0.2"));
    Assert.Equal(3, Count("Particles Fireworks play"));
    Assert.Matches(@"^Time  \d+s$", Text("Time"));
    Assert.Equal("  3", Text("Coins"));
    Assert.NotEqual(car.position.ToString(), Find<AutoCam>().transform.position.ToString());
    Assert.Equal(1, Count("Ads: interstitial shown"));
    Assert.Equal(0, Count("Giftiz"));
    // Finishing level 1 unlocks level 2.
    Assert.Equal(2, PlayerPrefs.GetInt("Levels", 1));
    Do("click Replay");
    Assert.Equal("Lap  1/3", Text("Lap Label"));
    Assert.Equal("  0", Text("Running Coins"));
    Assert.Null(Shown("Finished Panel"));
    Assert.Equal("Game 1", Views().Last());
  }

  [Fact]
  public void Progress_OnlyRisesTheMissionIsReportedOnceAndNextAfterLevelNineOpensTheLevels() {
    // Set after the constructor, overriding its value of 1.
    PlayerPrefs.SetInt("Levels", 9);
    ToLevels();
    Do("click 3");
    Race();
    // Finishing level 3 with 9 unlocked leaves the value at 9, so progress is never lowered.
    Assert.Equal(9, PlayerPrefs.GetInt("Levels", 1));
    Do("click Next", "click Back", "click 9");
    Race();
    Assert.Equal(10, PlayerPrefs.GetInt("Levels", 1));
    Assert.Equal(1, Count("Giftiz: mission complete"));
    Do("click Next");
    // Skip(3) drops the Start, Car and Level views reached by ToLevels.
    Assert.Equal(new[] { "Game 3", "Game 4", "Level", "Game 9", "Level" }, Views().Skip(3));
  }

  [Fact]
  public void Back_TheBackButtonAndEscapeGoBackOnEachScreen() {
    ToLevels();
    Do("click 1", "click Back", "key Escape", "click Back");
    Assert.Equal(new[] { "Start", "Car", "Level", "Game 1", "Level", "Car", "Start" }, Views());
  }

  [Fact]
  public void DialogBox_BackActsAsNoUnlessItCantBeCancelled() {
    int backs = 0, yes = 0, no = 0;
    // The screen is built directly, with counters in place of the back and level-choice callbacks.
    var screen = new Views.LevelScreen();
    screen.Init(() => backs++, level => {});
    screen.Enable();
    screen.DialogBox("Quit?", () => yes++, () => no++);
    // A second dialog is ignored while one is open, so the text stays "Quit?".
    screen.DialogBox("Ignored while one is open");
    Assert.Equal("Quit?", Text("Text"));
    Do("click Back");
    Assert.Equal(new[] { 0, 0, 1 }, new[] { backs, yes, no });
    Assert.Null(Shown("Text"));
    // With no dialog open, Back reaches the screen's back callback.
    Do("click Back");
    screen.DialogBox("Quit?", () => yes++, () => no++);
    Do("click No");
    screen.DialogBox("Must answer", () => yes++, () => no++, cantCancel: true);
    // A dialog that can't be cancelled ignores Back, No and Background; only Yes closes it, so
    // "no" stays at 2.
    Do("click Back", "click No", "click Background");
    Assert.NotNull(Shown("Text"));
    Do("click Yes");
    Assert.Equal(new[] { 1, 1, 2 }, new[] { backs, yes, no });
    Assert.Null(Shown("Text"));
  }

  [Fact]
  public void Configuration_LinksOpenAndTheBannerHidesOnTheListedScreens() {
    Do("click More games", "click Rate");
    Assert.Contains("Analytics event: External URL: https://example.com/more-games", output.ToString());
    Assert.Contains("Open URL: https://example.com/rate", output.ToString());
    ToLevels();
    Do("click 1");
    Assert.Equal(1, Count("Ads: banner hidden"));
    Assert.DoesNotContain(GUI.drawn, d => d.StartsWith("label Banner ad"));
    Do("click Back");
    // The banner must be shown again after leaving the game screen, later in the output than its
    // last hide.
    Assert.True(output.ToString().LastIndexOf("Ads: banner shown") > output.ToString().LastIndexOf("Ads: banner hidden"));
    Assert.Contains(GUI.drawn, d => d.StartsWith("label Banner ad"));
  }

  [Fact]
  public void Giftiz_ThePictureFollowsTheStateAndATapReachesGiftiz() {
    GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.NEW;
    Engine.Frame();
    Assert.Contains("texture giftiz_logo_badge at (21.6, 21.6, 216, 216)", GUI.drawn);
    Do("tap 100 100");
    Engine.Frame();
    Assert.Equal(1, Count("Giftiz: button clicked"));
    // After the tap, the badge texture gives way to the plain logo.
    Assert.Contains("texture giftiz_logo at (21.6, 21.6, 216, 216)", GUI.drawn);
    GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.Gone;
    Engine.Frame();
    Assert.DoesNotContain(GUI.drawn, d => d.StartsWith("texture"));
    // The state is static, so it is reset for later tests.
    GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.OK;
  }

  [Fact]
  public void Sounds_VolumesCoinVariantsAndOneLoopingBackgroundSource() {
    // 300 coin plays are enough for every variant c1 to c7 to appear in the asserted output.
    for (int i = 0; i < 300; i++) Sounds.PlaySound(Sounds.AUDIO_COIN);
    Sounds.PlaySound(Sounds.AUDIO_JUMP);
    for (int c = 1; c <= 7; c++) Assert.Contains("Sound c" + c + " at volume 0.2", output.ToString());
    Assert.Equal(300, Count("at volume 0.2"));
    Assert.Contains("Sound (none) at volume 0.3", output.ToString());
    Sounds.PlayInBackground("coins/c1");
    Sounds.PlayInBackground("coins/c1", 0.2f);
    Sounds.PlayInBackground("coins/c2", 0.5f);
    // Three background calls print only two looping lines, and a single AudioSource exists across
    // all roots.
    Assert.Equal(2, Count("(loop)"));
    Assert.Contains("Sound c2 at volume 0.5 (loop)", output.ToString());
    Assert.Single(Engine.roots.SelectMany(r => r.GetComponentsInChildren<AudioSource>()));
  }
}
