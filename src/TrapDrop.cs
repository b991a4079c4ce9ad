/*
 * Falling trap that stays in place until Activate sets its gravity scale and starts its animation.
 * It destroys itself once it is 25 units below its starting height.
 */
using UnityEngine;

public class TrapDrop : MonoBehaviour
{
    [SerializeField] private Animator anim;
    [SerializeField] private Rigidbody2D rb;
    [SerializeField] private float dropGravity = 1f;
    private float originY;
    private bool isActivated;
    public void Activate()
    {
        // Runs only once.
        if(!isActivated){
            isActivated = true;
            rb.gravityScale = dropGravity;
            anim.enabled = true;
        }
    }

    void Awake()
    {
        anim.enabled = false;
        originY = transform.position.y;
    }

    void Update()
    {
        if(transform.position.y < originY - 25){
            Destroy(gameObject);
        }
    }
}
