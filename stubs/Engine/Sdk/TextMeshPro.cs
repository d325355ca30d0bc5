// Stand-in for TextMesh Pro (TMPro): a text's <link="id">...</link> tags become its link infos.
// There is no renderer, so the text is laid out on one line, one unit of width a character from
// x = 0, tags left out; FindIntersectingLink gives the link under position.x, else -1.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string m_Id;
        internal int m_First;
        internal int m_Length;

        public string GetLinkID()
        {
            return m_Id;
        }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value;
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                var links = new List<TMP_LinkInfo>();
                int removed = 0;
                foreach (Match match in Regex.Matches(m_Text, "<link=\"([^\"]*)\">(.*?)</link>"))
                {
                    int first = match.Index - removed + 0;
                    links.Add(new TMP_LinkInfo {m_Id = match.Groups[1].Value, m_First = first, m_Length = match.Groups[2].Value.Length});
                    removed += match.Length - match.Groups[2].Value.Length;
                }

                return new TMP_TextInfo {linkInfo = links.ToArray()};
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
            {
                if (position.x >= links[i].m_First && position.x < links[i].m_First + links[i].m_Length) return i;
            }

            return -1;
        }
    }
}
