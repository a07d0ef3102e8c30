/*
 * Car picker shown in a barn scene. Prev/next step an index through Main.cars, and each step swaps
 * the displayed car for a frozen, turning model of the new one. Select stores the index in
 * Main.selectedCarId and then calls onSelect. Init must run before the buttons are used, because
 * it creates the barn and the car anchor that loading needs. DeInit destroys the barn, and the car
 * with it.
 */
using com.beltelor.LORVARELGame;
using UnityEngine;

namespace Views {
  public class CarScreen : BaseScreen {
    private GameObject barn;
    private Transform carTransform;
    private float rotation;
    private GameObject car;
    private int selectedCarId;
    private dfControl prevButton;
    private dfControl nextButton;
    private dfControl selectButton;
    private System.Action onSelect;

    public CarScreen() : base("CarScreen") {
      prevButton = this.container.Find("Prev Car");
      nextButton = this.container.Find("Next Car");
      prevButton.Click += (dfControl control, dfMouseEventArgs @event) => {
        if (selectedCarId != 0) {
          selectedCarId--;
          ReloadCar();
        }
      };
      nextButton.Click += (dfControl control, dfMouseEventArgs @event) => {
        if (selectedCarId != Main.cars.Count - 1) {
          selectedCarId++;
          ReloadCar();
        }
      };

      // A quick second tap that registers as a double click still steps one more car.
      prevButton.DoubleClick += (dfControl control, dfMouseEventArgs @event) => {
        prevButton.OnClick(@event);
      };
      nextButton.DoubleClick += (dfControl control, dfMouseEventArgs @event) => {
        nextButton.OnClick(@event);
      };

      selectButton = this.container.Find("Select");
      selectButton.Click += (dfControl control, dfMouseEventArgs @event) => {
        Main.selectedCarId = selectedCarId;
        LORVARELGame.instance.analytics.Event("Car selected", selectedCarId.ToString());
        onSelect();
      };
    }

    public BaseScreen Init(System.Action onBack, System.Action onSelect) {
      BackClick = onBack;
      this.onSelect = onSelect;

      Settings.RenderSettingsBarn();
      barn = ResourceLoader.Instantiate("Prefabs/Barn Scene");
      carTransform = barn.transform.Find("Car position");

      Main.lights.SetActive(false);

      ReloadCar();
      return this;
    }

    private void ReloadCar() {
      if (car != null) Object.Destroy(car);
      LoadCar(selectedCarId);

      int maxCarId = Main.cars.Count - 1;
      // The ends are dimmed to 0.4. With three cars, id 0 dims Prev and id 2 dims Next.
      prevButton.Opacity = selectedCarId != 0 ? 1 : 0.4f;
      nextButton.Opacity = selectedCarId != maxCarId ? 1 : 0.4f;
    }

    private void LoadCar(int id) {
      car = Object.Instantiate(Main.cars[id]);
      car.transform.parent = barn.transform;
      car.transform.position = carTransform.position;
      // Scripts are disabled and rigidbodies made kinematic so the model stays where it is placed,
      // as a static display.
      foreach (var p in car.GetComponentsInChildren<MonoBehaviour>()) p.enabled = false;

      foreach (Rigidbody rb in car.GetComponentsInChildren<Rigidbody>()) rb.isKinematic = true;

      RotateCar();
    }

    private void RotateCar() {
      car.transform.rotation = Quaternion.Euler(0, rotation, 0);
    }

    public override void DeInit() {
      Object.Destroy(barn);
    }

    public override void Update() {
      // At 60 degrees per second the car turns once every 6 seconds. rotation is kept across
      // reloads, so a newly loaded car carries on at the same angle.
      rotation += 60*Time.deltaTime;
      RotateCar();
    }
  }
}
