/*
 * Runs one race. Init builds the level, places the chosen car at the level's Start transform,
 * binds it to the level's spline, hooks the coin and finish triggers, attaches a follow camera and
 * resets the counters. Trigger callbacks then drive the race: coins update the running label,
 * finish contacts play particles, and each completed lap advances the counter. The lap that ends
 * the race calls Finished, which shows the result panel and reports time and coins.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Views {
  public class GameScreen : BaseScreen {
    private Action onPlay;
    private GameObject levelGO;
    private GameObject carGO;
    private MegaShape shape;
    private AutoCam autoCam;
    private int totalLaps;
    private int currentLap;
    private dfLabel lapLabel;
    private dfLabel runningCoinsLabel;
    private dfControl goButton;
    private dfControl finishedPanel;
    private System.Action<int, int> onComplete;
    private System.Action onRestart;
    private System.Action onNext;
    private float startTime;
    private dfLabel timeLabel;
    private dfLabel coinsLabel;
    private CarOnPath carOnPath;
    private int coins;
    private float initialOffset = 0.7f;
    private ParticleSystem[] particles;
    private dfControl rightPanel;

    public GameScreen() : base("GameScreen") {
      lapLabel = container.Find<dfLabel>("Lap Label");
      runningCoinsLabel = container.Find<dfLabel>("Running Coins");
      goButton = container.Find("Go");
      finishedPanel = container.Find("Finished Panel");

      dfControl next = finishedPanel.Find("Next");
      dfControl replay = finishedPanel.Find("Replay");

      next.Click += (dfControl control, dfMouseEventArgs @event) => {
        onNext();
      };

      replay.Click += (dfControl control, dfMouseEventArgs @event) => {
        onRestart();
      };

      timeLabel = container.Find<dfLabel>("Time");
      coinsLabel = container.Find<dfLabel>("Coins");
      rightPanel = container.Find("Right Panel");
    }

    public BaseScreen Init(int level, int car, System.Action onBack, System.Action<int, int> onComplete, System.Action onRestart, System.Action onNext) {
      // LogView appends this, so level 3 is logged as "Game 3".
      nameSuffix = level.ToString();
      BackClick = onBack;
      this.onComplete = onComplete;
      this.onRestart = onRestart;
      this.onNext = onNext;

      // Elapsed race time is measured from this call until Finished.
      startTime = Time.time;

      Settings.RenderSettingsNormal();
      Main.lights.SetActive(true);

      rightPanel.enabled = true;
      goButton.enabled = true;
      finishedPanel.enabled = false;

      // level is 1-based, so level 1 reads Main.levels[0]. With a null prefab, Init returns here
      // and builds no scene.
      GameObject levelPrefab = Main.levels[level - 1];

      if (levelPrefab == null) return this;

      levelGO = Object.Instantiate(levelPrefab);
      levelGO.SetActive(true);
      Helpers.RebuildLofts(levelGO);

      carGO = Object.Instantiate(Main.cars[car]);

      Transform start = Helpers.FindSafe(levelGO.transform, "Start");

      // Parenting the car under the level lets DeInit remove both by destroying levelGO.
      carGO.transform.parent = levelGO.transform;
      carGO.transform.position = start.position;
      carGO.transform.rotation = start.rotation;

      shape = levelGO.GetComponentInChildren<MegaShape>();

      carOnPath = carGO.GetComponent<CarOnPath>();
      carOnPath.spline = shape;
      carOnPath.offset = initialOffset;

      carGO.AddComponent<SelfRighting>();
      GameObject coinCollector = Helpers.FindSafe(carGO.transform, "Coin Collector").gameObject;
      var coinTrigger = coinCollector.AddComponent<CoinTrigger>();
      coinTrigger.CoinCollected = CoinCollected;
      coinTrigger.FinishCollided = FinishCollided;
      coins = 0;

      var camGO = ResourceLoader.Instantiate("Prefabs/Car Camera", levelGO);
      autoCam = camGO.GetComponent<AutoCam>();
      autoCam.SetTarget(carGO.transform);

      Transform pivot = Helpers.FindSafe(camGO.transform, "Pivot");
      // The camera pivot's local z is set to the same 0.7 offset the car uses on the spline.
      Helpers.SetLocalZ(pivot, carOnPath.offset);

      Transform finish = Helpers.FindSafe(levelGO.transform, "Finish");
      carOnPath.SetFinish(finish.position);
      carOnPath.Finished = LapCompleted;

      particles = finish.GetComponentsInChildren<ParticleSystem>();
      // The finish particles start stopped and don't auto-play, so they appear only when
      // FinishCollided fires.
      foreach (var particle in particles) {
        particle.playOnAwake = false;
        particle.Stop();
      }

      totalLaps = 3;
      currentLap = 1;

      UpdateLapLabel();
      UpdateCoinLabel();

      // Unity then reports accelerometer and gyro input relative to the current screen
      // orientation.
      Input.compensateSensors = true;

      return this;
    }

    void FinishCollided() {
      foreach (var particle in particles) {
        // Single burst on the earlier laps; on the last lap they loop and keep playing after the
        // race ends.
        particle.loop = currentLap >= totalLaps;
        particle.Play();
      }
    }

    void CoinCollected() {
      coins++;
      UpdateCoinLabel();
      Sounds.PlaySound(Sounds.AUDIO_COIN);
    }

    private void UpdateCoinLabel() {
      runningCoinsLabel.Text = string.Format("  {0}", coins);
    }

    private void UpdateLapLabel() {
      lapLabel.Text = string.Format("Lap  {0}/{1}", currentLap, totalLaps);
    }

    private void LapCompleted() {
      // With totalLaps 3 the label shows 1/3, 2/3 and 3/3. The lap completed while on 3/3 ends the
      // race instead of showing 4/3.
      if (currentLap < totalLaps) {
        currentLap++;
        UpdateLapLabel();
      } else {
        Finished();
      }
    }

    public void Finished() {
      autoCam.SetTarget(null);

      rightPanel.enabled = false;
      goButton.enabled = false;
      finishedPanel.enabled = true;

      // Rounded to whole seconds: 83.6 s elapsed is shown and reported as 84.
      int time = Mathf.RoundToInt(Time.time - startTime);
      timeLabel.Text = string.Format("Time  {0}s", time);
      coinsLabel.Text = string.Format("  {0}", coins);

      onComplete(time, coins);
    }

    public override void DeInit() {
      Object.Destroy(levelGO);
    }

    public override void FixedUpdate() {}

    public override void Update() {}
  }
}
