/// <summary>
/// Describes a product by its id, price and currency code, all kept as strings.
/// </summary>
public class PurchaseProduct
{
    public string productId;
    public string price;
    public string currencyCode;
}
