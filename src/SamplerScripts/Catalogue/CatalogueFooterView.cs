/*
 * Shows a footer's string model by writing it into the assigned UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Catalogue
{
    public class CatalogueFooterView : MonoBehaviour
    {
        public Text TextUi;

        public void SetModel(string text)
        {
            TextUi.text = text;
        }
    }
}
