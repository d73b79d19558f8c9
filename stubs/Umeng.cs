// Stand-in for the analytics service (Umeng): logs the payment.
using UnityEngine;

namespace Umeng {
	public class GA {
		public enum PaySource {
			AppStore
		}

		public static void Pay(double cash, PaySource source, double coin) {
			Debug.Log("[analytics] paid " + cash + " through " + source);
		}
	}
}
