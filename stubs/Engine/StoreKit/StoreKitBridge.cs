// Stand-in for the desktop app-store plug-in (StoreKit bridge): the store offers nothing, so no coin pack can be paid for.
using UnityEngine;

public class StoreKitBridge
{
    // One product of the app store's coin list: its label, its price in money and the coins it gives.
    public class Product
    {
        public string name;
        public float value;
        public int coins;
    }

    public static readonly StoreKitBridge instance = new StoreKitBridge();

    // The products the store answered with; it answers none.
    public static Product[] coinPrices = new Product[0];

    public void requestAllProducts()
    {
        coinPrices = new Product[0];
        Debug.Log("StoreKit: the app store offers no products here.");
    }
}
