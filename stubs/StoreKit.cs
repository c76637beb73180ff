// Stand-in for the StoreKit billing plug-in: there is no App Store here. The store loads with
// nothing on sale, and no purchase ever succeeds.
namespace SA.Common.Pattern {
	public class Singleton<T> where T : new () {
		public static T Instance { get; } = new T ();
	}
}

namespace SA.IOSNative.StoreKit {
	public class PaymentManager : SA.Common.Pattern.Singleton<PaymentManager> {
		public void LoadStore (bool forceLoad) {
		}
	}
}
