/*
 * Item view that paints its image with a given color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRAROTIA.Labs.UI.ListView.Demo
{
    public class ColorItemView : MonoBehaviour
    {
        public Image InternalImage;

        public void SetColor(Color color)
        {
            InternalImage.color = color;
        }
    }
}
