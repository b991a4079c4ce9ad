/*
 * Keeps hit points in the range 0 to 3 and shows them by enabling the first hp heart images. The
 * parameterless UpdateHeart plays the damage sound through AudioController and then sets hp to hp
 * minus 1. The int overload clamps the value, updates the hearts, and at zero reports failure when
 * the current stage is 1. SetHeartDebuff swaps only the sprites and leaves hp unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HeartManager : MonoBehaviour
{
    [SerializeField] Image h1;
    [SerializeField] Image h2;
    [SerializeField] Image h3;

    [SerializeField] Sprite heart;
    [SerializeField] Sprite heartDebuff;

    private int hp = 3;

    [SerializeField] private AudioClip hpMinus1SE;

    public int HP
    {
        get { return hp; }
    }

    public void UpdateHeart()
    {
        AudioController.Instance.PlayAudio("se", hpMinus1SE, false);
        UpdateHeart(hp - 1);
    }

    public void SetHeartDebuff(bool isDebuff)
    {
        if (isDebuff)
        {
            h1.sprite = heartDebuff;
            h2.sprite = heartDebuff;
            h3.sprite = heartDebuff;
        } else
        {
            h1.sprite = heart;
            h2.sprite = heart;
            h3.sprite = heart;
        }   
    }

    public void UpdateHeart(int nextHp)
    {
        // UpdateHeart(5) stores 3. Calling UpdateHeart() at 0 passes -1, which clamps to 0 and
        // reaches the failure branch again.
        hp = Mathf.Clamp(nextHp, 0, 3);
        if (hp >= 3)
        {
            h1.enabled = true; h2.enabled = true; h3.enabled = true;
        }
        else if (hp == 2)
        {
            h1.enabled = true; h2.enabled = true; h3.enabled = false;
        }
        else if (hp == 1)
        {
            h1.enabled = true; h2.enabled = false; h3.enabled = false;
        }
        else
        {
            h1.enabled = false; h2.enabled = false; h3.enabled = false;
            // Reaching zero reports a failure only when the current stage is 1.
            if (PlayerMovement.currentStage == 1)
            {
                Stage1.OnFailed();
            } 
        }
    }
}
