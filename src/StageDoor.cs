/*
 * Lets the player enter a numbered stage from the hub. Touching a door shows its prompt, and
 * pressing E while an open door is in range loads the matching scene. The static arrays record
 * which doors are open and which have been visited; SaveManager stores and restores them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageDoor : MonoBehaviour
{
    [SerializeField]
    private int doorIndex = 1;
    [SerializeField]
    private TMP_Text text;

    [SerializeField]
    private AudioClip enterDoorSE;

    /// <summary>
    /// Indexed directly by doorIndex, so element 0 is unused; only door 1 starts open.
    /// </summary>
    public static bool[] isOpen = new bool[] { false, true, false, false };
    public static bool[] isEntered = new bool[] { false, false, false, false };
    private bool open;

    void Awake()
    {

    }

    void Start()
    {
        text.gameObject.SetActive(false);
    }

    void Update()
    {
        if (open && Input.GetKeyDown(KeyCode.E))
        {
            AudioController.Instance.PlayAudio("se", enterDoorSE, false);
            // LoadScene completes at the end of the frame, so setting currentStage after it still
            // happens before the new scene's scripts run.
            SceneManager.LoadScene("stage" + doorIndex.ToString());
            PlayerMovement.currentStage = doorIndex;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        void onEnd()
        {
            open = isOpen[doorIndex];
            string msg = open ? $"[E] stage{doorIndex}" : "Locked";
            text.text = msg;
            text.gameObject.SetActive(true);
            PlayerMovement.Resume();
        }

        if (collision.CompareTag("Player"))
        {
            if (!isEntered[doorIndex] && isOpen[doorIndex])
            {
                isEntered[doorIndex] = true;
                PlayerMovement.Pause();

                int start = 119, end = 125;
                TextPlayer.StartPlay(start, end, onEnd);

                SaveManager.SaveDataBySlot();
            }
            else
            {
                // This path calls Resume too, which sets timeScale back to 1 even if nothing had
                // paused.
                onEnd();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            open = false;
            text.gameObject.SetActive(false);
        }
    }
}
