// Stand-in for TextMeshPro (TMPro): no text rendering here. A text component holds its text, font size and alpha
// (the host's screen listing reads `text`); a dropdown holds its options and the chosen index (-1: nothing chosen).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] protected string m_text = "";
        public float fontSize = 36;
        public float alpha = 1;
        public string text { get => m_text; set => m_text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value;
        public List<OptionData> options = new List<OptionData>();

        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
    }
}
