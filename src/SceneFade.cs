/*
 * Fades a full-screen mask from opaque to clear when a scene starts, then removes itself. The
 * timing uses unscaled delta time, so the fade still runs while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneFade : MonoBehaviour
{
    [SerializeField]
    private float fadeTime = 1.5f;

    void Start()
    {
        Image img = transform.Find("maskImage").GetComponent<Image>();
        if (img != null)
        {
            StartCoroutine(StartFade(img));
        }
    }

    IEnumerator StartFade(Image img)
    {
        yield return StartCoroutine(FadeImage(img, 1, 0, fadeTime));

        // One extra frame passes with the mask fully clear before the object is destroyed.
        yield return null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Alpha follows a linear Lerp: with a duration of 1.5, alpha is 0.5 after 0.75 s. A zero
    /// duration skips the loop and sets endAlpha at once. Lerp clamps its input, so the last step
    /// can't overshoot.
    /// </summary>
    public static IEnumerator FadeImage(Image img, float startAlpha, float endAlpha, float duration)
    {
        float elapsedTime = 0f;
        Color color = img.color;
        color.a = startAlpha;
        img.color = color;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.unscaledDeltaTime;
            color.a = Mathf.Lerp(startAlpha, endAlpha, elapsedTime / duration);
            img.color = color;
            yield return null;
        }

        color.a = endAlpha;
        img.color = color;
    }
}
