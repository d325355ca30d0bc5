/*
 * Like the footer binder, except that binding also receives the item's position.
 */
using UnityEngine;

namespace BRAROTIA.Labs.UI.ListView
{
    public interface IStaticBinder<T, U> where T : MonoBehaviour
    {
        T CreateView();
        void Bind(T view, U model, int position);
    }
}
