/*
 * On the first visit this pauses the player and starts a text sequence with the arguments 1 and
 * 118. Its callback marks the intro as seen, resumes the player and saves the slot. Later visits
 * start the home background music instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeScript : MonoBehaviour
{
    /// <summary>
    /// Static, so the value lasts across scene loads within one run.
    /// </summary>
    public static bool isHomeStartFirst = false;
    void Awake()
    {
    }
    void Start()
    {
        if (!isHomeStartFirst)
        {
            PlayerMovement.Pause();
            TextPlayer.StartPlay(
                1, 
                118, 
                () => {
                    // The flag is set only inside the callback, so an earlier visit that never
                    // reached it replays the sequence.
                    isHomeStartFirst = true;
                    PlayerMovement.Resume();
                    SaveManager.SaveDataBySlot();
                }
            );
        }
        else
        {
            // This branch runs only when the flag is set, so the first visit does not start this
            // music here.
            AudioController.Instance.PlayAudio("bgm", "home stage", true);
        }
    }
    void Update() { }
}
