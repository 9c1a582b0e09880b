// Stand-in for the iOS StoreKit plug-in's product record (the game fills it from the Android store too).
public class StoreKitProduct
{
    public string productIdentifier;
    public string price;
    public string formattedPrice;
}
