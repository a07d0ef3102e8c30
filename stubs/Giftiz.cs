// Stand-in for the Giftiz rewards SDK: keeps the button state and prints what reaches it.
using UnityEngine;

public class GiftizBinding {
  public enum GiftizButtonState { Gone, OK, NEW, Restart }

  public static GiftizButtonState giftizButtonState = GiftizButtonState.OK;

  public static void missionComplete() {
    Debug.Log("Giftiz: mission complete");
    giftizButtonState = GiftizButtonState.NEW;
  }

  public static void buttonClicked() {
    Debug.Log("Giftiz: button clicked");
    giftizButtonState = GiftizButtonState.OK;
  }
}
