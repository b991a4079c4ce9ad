/*
 * F11 toggles a child named "TipImage", which starts hidden. Each time it is shown, a guide sprite
 * is picked by the current language, so a language change between presses takes effect.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class F11Tip : MonoBehaviour
{
    [SerializeField] private Sprite[] images;
    private GameObject tipImage;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        tipImage = transform.Find("TipImage").gameObject;
        tipImage.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F11))
        {
            var currLang = GlobalSettingController.GetCurrLang();
            var imageName = "Guide_en";
            // JP, ZH and TW have their own names; any other language keeps "Guide_en".
            switch (currLang)
            {
                case Lang.JP:
                    imageName = "Guide_jp";
                    break;
                case Lang.ZH:
                    imageName = "Guide_zh";
                    break;
                case Lang.TW:
                    imageName = "Guide_tw";
                    break;
            }
            
            tipImage.SetActive(!tipImage.activeSelf);
            if (tipImage.activeSelf)
            {
                // Falls back to the first sprite when no sprite has the chosen name.
                tipImage.GetComponent<Image>().sprite = images.FirstOrDefault(x => x.name == imageName) ?? images[0];
            }
        }
    }
}
