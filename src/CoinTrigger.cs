using UnityEngine;

/// <summary>
/// On the car's Coin Collector: a Coin it touches is hidden and reported; touching Finish is reported.
/// </summary>
public class CoinTrigger : MonoBehaviour
{
		public System.Action CoinCollected;
		public System.Action FinishCollided;

		void OnTriggerEnter (Collider other)
		{
				if (other.name == "Coin") {
						other.gameObject.SetActive (false);
						CoinCollected ();
				} else if (other.name == "Finish") {
						FinishCollided ();
				}
		}
}
