/*
 * Runs the trap escape mini-game. A slider starts at 0.5, each E press adds 0.1, and it drains
 * 0.002 every physics step. Filling the bar wins and emptying it loses; both outcomes go to
 * PlayerMovement.ExitStruggle.
 */
using TMPro;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StruggleController : MonoBehaviour
{
    [SerializeField]
    private Slider bar;

    private float barAutoDecrease = 0.002f;
    private float struggleStrength = 0.1f;

    private static StruggleController instance;

    public static StruggleController GetInstance()
    {
        return instance;
    }

    private void Start()
    {
        // Set in Start, so GetInstance returns null until then.
        instance = this;
    }

    void Update()
    {
        // Input is ignored while paused. The drain also stops then, because FixedUpdate doesn't
        // run when timeScale is zero.
        if (!PlayerMovement.isStruggle || PlayerMovement.isPause)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            bar.value += struggleStrength;
            if (bar.value >= 1f)
            {
                bar.value = 1;
                PlayerMovement.GetInstance().ExitStruggle(true);
            }
        }
    }

    void FixedUpdate()
    {
        if (!PlayerMovement.isStruggle)
        {
            return;
        }

        // Starting from 0.5 with no presses, 250 steps empty the bar, which is 5 s at Unity's
        // default 0.02 s physics step.
        bar.value -= barAutoDecrease;
        if (bar.value <= 0f)
        {
            bar.value = 0;
            PlayerMovement.GetInstance().ExitStruggle(false);
        }
    }

    public void StartStruggle()
    {
        bar.value = 0.5f;
    }
}
