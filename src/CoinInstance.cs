/*
 * On contact with an object tagged "Player", plays the coin sound, removes the coin and adds one
 * to the shared count.
 */
using UnityEngine;

public class CoinInstance : MonoBehaviour
{
    [SerializeField] private AudioClip getCoinSE;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            AudioController.Instance.PlayAudio("se", getCoinSE);
            Destroy(gameObject);
            CoinManager.CoinCount++;
        }
    }
}
