/*
 * Trigger that activates the linked TrapDrop when a Player-tagged object enters, then removes
 * itself.
 */
using UnityEngine;

public class TrapDropDetection : MonoBehaviour
{
    [SerializeField] private TrapDrop trapDrop;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player"){
            trapDrop.Activate();
            Destroy(gameObject);
        }
    }
}
