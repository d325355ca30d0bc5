/*
 * Creates footer rows for the list view by cloning the CatalogueFooterView prefab, and binds the
 * string model to each row through the view's SetModel.
 */
using BRAROTIA.Labs.UI.ListView;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SamplerScripts.Catalogue
{
    public class CatalogueFooterBinder : MonoBehaviour, IFooterBinder<CatalogueFooterView, string>
    {
        public CatalogueFooterView CatalogueFooterView;

        public CatalogueFooterView CreateView()
        {
            return Object.Instantiate(CatalogueFooterView);
        }

        public void Bind(CatalogueFooterView view, string model)
        {
            view.SetModel(model);
        }
    }
}
