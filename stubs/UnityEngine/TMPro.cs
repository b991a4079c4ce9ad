// Stand-in for TextMeshPro, not TextMeshPro: texts that hold a string and a dropdown that holds
// a value, with nothing drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value { get; set; }
    }
}
