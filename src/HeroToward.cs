/*
 * Flips the sprite every frame so it faces the player by x position. While the player's collider
 * is inside its trigger, pressing E shows the localized "Developing" text, and leaving the trigger
 * clears that text.
 */
using UnityEngine;
using TMPro;

public class HeroToward : MonoBehaviour
{
    [SerializeField]
    private Transform player;
    [SerializeField] private TMP_Text tipText;
    SpriteRenderer spriteRenderer;
    bool isEnter = false;
    // Start is called before the first frame update
    void Start()
    {
         spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        float selfX =  spriteRenderer.transform.position.x ;
        float playerX = player.transform.position.x ;

        // When both x positions are equal, the else branch runs and flipX is set true.
        if ( selfX > playerX)
        {
            spriteRenderer.flipX = false;
        }
        else
        {
            spriteRenderer.flipX = true;
        }
        // GetKeyDown is true only on the frame the key goes down, so holding E sets the text once.
        if (isEnter && Input.GetKeyDown(KeyCode.E))
        {
            tipText.text = GlobalSettingController.GetInstance().GetText("Developing");
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isEnter = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isEnter = false;
            tipText.text = "";
        }
    }
}
