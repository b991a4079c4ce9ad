/*
 * Ends a stage when the player reaches the goal: it stops the music, plays a jingle, pauses, then
 * loads scene 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageEnd : MonoBehaviour
{
    [SerializeField]
    private AudioClip stageEndSE;
    [SerializeField]
    private AudioClip enterDoorSE;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            StartCoroutine(OnStageEnd());
        }
    }

    IEnumerator OnStageEnd()
    {
        AudioController.Instance.StopAudio("bgm");
        AudioController.Instance.PlayAudio("se", stageEndSE, false);
        PlayerMovement.Pause();

        // A realtime wait is needed because Pause sets timeScale to zero, which would stall a
        // scaled wait.
        yield return new WaitForSecondsRealtime(2.2f);
        AudioController.Instance.PlayAudio("se", enterDoorSE, false);
        SceneManager.LoadScene(1);
        // Resumed after the load call so that the next scene starts unpaused.
        PlayerMovement.Resume();
    }
}
