/*
 * Keeps the coin count in a static field that lives independently of any manager instance. Setting
 * CoinCount refreshes the text of the manager that last ran Awake, if there is one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoinManager : MonoBehaviour
{
    private static int coinCount;
    public static CoinManager instance;
    [SerializeField] private TextMeshProUGUI coinCountText;

    public static int CoinCount
    {
        get => coinCount;
        set
        {
            coinCount = value;
            GetInstance()?.UpdateCoinCountText();
        }
    }

    public static CoinManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        UpdateCoinCountText();
    }

    public void UpdateCoinCountText()
    {
        var countText = coinCount.ToString();
        var digit = countText.Length;
        // Pads to four digits, e.g. 7 becomes "0007"; counts with more than four digits skip the
        // loop and are shown unpadded.
        for (var i = 0; i < 4 - digit; i++)
        {
            countText = "0" + countText;
        }
        coinCountText.text = countText;
    }
}
