/*
 * Runs the first stage's one-time tutorial text and its failure handling. SaveManager saves and
 * restores the two static flags, so each tutorial plays once per save.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class Stage1 : MonoBehaviour
{
    public static bool isLearned = false;
    public static bool isFailLearned = false;
    public static void OnFailed()
    {
        if(!isFailLearned)
        {
            PlayerMovement.Pause();

            TextPlayer.StartPlay(194, 207, () =>
            {
                isFailLearned = true;
                PlayerMovement.Resume();
                SaveManager.SaveDataBySlot();
                LoadHomeScene();
            });
        }
        else
        {
            LoadHomeScene();
        }
    }

    private void Start()
    {
        // On a first visit the intro text plays, and the stage music below is not started here.
        if (!isLearned)
        {
            StartCoroutine(FirstEnter());
        }
        else
        {
            AudioController.Instance.PlayAudio("bgm", "关卡中", true);
        }
    }

    IEnumerator FirstEnter()
    {
        // Waits 0.25 s of scaled time before pausing.
        yield return new WaitForSeconds(0.25f);
        PlayerMovement.Pause();
        TextPlayer.StartPlay(126, 134, () =>
        {
            PlayerMovement.Resume();
            isLearned = true;
            SaveManager.SaveDataBySlot();
        });
    }

    void Update()
    {

    }

    internal static void LoadHomeScene()
    {
        SceneManager.LoadScene("homeScene");
    }
}
