// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt: every
// purchase answers unpaid through onPurchaseFailed. Nothing here can make one succeed.
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PaymentDeclined }

    public class Product
    {
    }

    public class IAPButton : MonoBehaviour
    {
        public UnityEvent<Product> onPurchaseComplete = new UnityEvent<Product>();
        public UnityEvent<Product, PurchaseFailureReason> onPurchaseFailed = new UnityEvent<Product, PurchaseFailureReason>();

        public void Purchase() { onPurchaseFailed.Invoke(new Product(), PurchaseFailureReason.PaymentDeclined); }
    }
}
