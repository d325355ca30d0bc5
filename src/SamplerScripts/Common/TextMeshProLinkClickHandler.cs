/*
 * Opens a web page when the user clicks a link tag inside the attached TextMeshPro text. The click
 * point is tested against the text's link regions using the pad scene's main camera, and the ID of
 * the link that was hit selects the address.
 */
using SamplerScripts.PadScene;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SamplerScripts.Common
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextMeshProLinkClickHandler : MonoBehaviour, IPointerClickHandler
    {
        private TextMeshProUGUI _text;

        private void Awake()
        {
            _text = GetComponent<TextMeshProUGUI>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Camera camera = PadSceneGraph.GetMainCamera();
            // Uses the current mouse position rather than the event's position.
            // FindIntersectingLink returns -1 when the point is on no link.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(_text, Input.mousePosition, camera);
            if (linkIndex != -1)
            {
                TMP_LinkInfo linkInfo = _text.textInfo.linkInfo[linkIndex];
                // Link IDs other than the three listed are ignored. link1 and link2 open the same
                // address, and link3 opens its https form.
                switch (linkInfo.GetLinkID())
                {
                    case "link1":
                        Application.OpenURL("http://drumpad-legal.example/products/drum-pad/tos");
                        break;

                    case "link2":
                        Application.OpenURL("http://drumpad-legal.example/products/drum-pad/tos");
                        break;

                    case "link3":
                        Application.OpenURL("https://drumpad-legal.example/products/drum-pad/tos");
                        break;
                }
            }
        }
    }
}
