// Stand-in for Unity IAP's UnityEngine.Purchasing (not the SDK): the game only names ProductType, so
// this is just that declaration. No store and no purchase API here.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
}
