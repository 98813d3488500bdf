// Stand-in for TextMeshPro (TMPro): text components that hold their text and colour. Not Unity's.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [UnityEngine.SerializeField] private string m_text = "";
        [UnityEngine.SerializeField] private int m_MaxVisibleCharacters = 99999;

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public int maxVisibleCharacters
        {
            get => m_MaxVisibleCharacters;
            set => m_MaxVisibleCharacters = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
