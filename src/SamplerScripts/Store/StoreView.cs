/*
 * Store screen contract: hide it or show weekly and annual product prices.
 */
using UnityEngine.Purchasing;

namespace SamplerScripts.Store
{
    public interface StoreView
    {
        void HideScreen();

        void DisplayPrices(Product weekProduct, Product annualProduct);
    }
}
