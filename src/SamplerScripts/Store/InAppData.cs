/*
 * Immutable product ID, ISO currency code and localized price that Buy returns once a purchase has
 * started.
 */
namespace SamplerScripts.Store
{
    public class InAppData
    {
        public readonly string ProductId;
        public readonly string CurrencyCode;
        public readonly float Price;

        public InAppData(string productId, string currencyCode, float price)
        {
            ProductId = productId;
            CurrencyCode = currencyCode;
            Price = price;
        }
    }
}
