/*
 * Item binder for the list demo that clones the item prefab and tints it with the entry's color.
 */
using UnityEngine;

namespace BRAROTIA.Labs.UI.ListView.Demo
{
    public class ColorItemBinder : MonoBehaviour, IStaticBinder<ColorItemView, Color>
    {
        public ColorItemView InternalPrefab;
        
        public ColorItemView CreateView()
        {
            return Instantiate(InternalPrefab);
        }

        public void Bind(ColorItemView view, Color model, int position)
        {
            // The position argument is not needed for this binding.
            view.SetColor(model);
        }
    }
}
