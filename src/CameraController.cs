/*
 * Makes an orthographic camera follow the player and moves two background layers with it for
 * parallax: the far layer moves by the full camera step and the middle layer by half of it. While
 * the player is idle and a vertical button is held, Update hands control to MoveUpOrDown. That
 * method pans the camera and both layers vertically within cameraMoveBound of the last follow
 * position. On release, ResetAllPos puts the layers back at their saved positions and following
 * resumes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    [SerializeField] private Transform player;
    [SerializeField] private Transform farBackground;   
    [SerializeField] private Transform middleBackground;
    [SerializeField] private float minHeight;           
    [SerializeField] private float maxHeight;           
    [SerializeField] private GameObject bg;           
    [SerializeField] private float cameraMoveSpeed = 5f;
    [SerializeField] private float cameraMoveBound = 10f;
    [SerializeField] private PlayerMovement playerMovement;

    private Camera cam;
    /// <summary>
    /// Horizontal clamp range for the camera; it stays at zero when bg is missing or has no
    /// SpriteRenderer.
    /// </summary>
    private Vector2 minBound;
    private Vector2 maxBound;

    private float camHalfHeight;
    private float camHalfWidth;

    /// <summary>
    /// Camera position at the end of the last follow frame, used for the parallax delta and as the
    /// centre of the vertical pan range.
    /// </summary>
    private Vector2 lastPos;
    private Vector2 farLastPos;
    private Vector2 middleLastPos;

    private bool isCameraMoving = false;
    private float pressTime = 0f;

    void Start()
    {
        // Camera setup
        lastPos = transform.position;
        cam = GetComponent<Camera>();
        camHalfHeight = cam.orthographicSize;
        // Half-width in world units is aspect times orthographic size, e.g. 16:9 with size 5 gives
        // about 8.89.
        camHalfWidth = cam.aspect * camHalfHeight;

        // Set limit area by background
        if (bg != null)
        {
            if (bg.TryGetComponent<SpriteRenderer>(out SpriteRenderer bgRenderer))
            {
                Bounds bgBounds = bgRenderer.bounds;
                minBound = bgBounds.min;
                maxBound = bgBounds.max;
                //Wrold bg. redefine bg scope
                if(SceneManager.GetActiveScene().name != "homeScene")
                {
                    // Outside "homeScene" the sprite bounds are pushed 99999 units further out on
                    // each side, so the horizontal clamp rarely takes effect.
                    minBound = minBound + new Vector2(-99999f, -99999f);
                    maxBound = maxBound - new Vector2(-99999f, -99999f);
                }
                else
                {
                    // Only x gets fixed limits here; y is clamped with minHeight and maxHeight in
                    // Update, not with these bounds.
                    minBound.x = -20f;
                    maxBound.x = 8.3f;
                }
            }
        }
    }

    void Update()
    {
        if (player == null)
            return;

        //handle camera up down move
        if (MoveUpOrDown())
        {
            // Returning skips following and parallax for as long as the button is held, including
            // the 0.1 s delay before panning starts.
            return;
        }else{
            if (isCameraMoving)
            {
                // The layers are restored before the follow step below, so that step's delta is
                // measured from unpanned positions.
                ResetAllPos();
                isCameraMoving = false;
            }
            // For example, a player at y 12 with maxHeight 8 leaves the camera at y 8.
            float x = Mathf.Clamp(player.position.x, minBound.x, maxBound.x);
            transform.position = new Vector3(x, Mathf.Clamp(player.position.y, minHeight, maxHeight), transform.position.z);


            // nomral case, only camera and bg move, while mouth is not hover up down
            Vector2 camMove = new Vector2(
                transform.position.x - lastPos.x,
                transform.position.y - lastPos.y
            );

            // If the camera moves 2 units right, the far layer also moves 2 and so holds still on
            // screen, while the middle layer moves 1.
            farBackground.position += (Vector3)camMove;
            middleBackground.position += (Vector3)camMove * 0.5f;

            lastPos = transform.position;

            // Saved so that ResetAllPos can undo any vertical pan applied to the layers.
            farLastPos = farBackground.position;
            middleLastPos = middleBackground.position;
        }
    }

    /// <summary>
    /// cal mouth up down method
    /// </summary>
    private bool MoveUpOrDown()
    {
        // Requires an assigned, idle playerMovement; any other frame resets the hold timer.
        if (playerMovement != null && playerMovement.isIdle() && Input.GetButton("Vertical"))
        {
            pressTime += Time.deltaTime;

            //delay camera move
            if (pressTime > 0.1f)
            {
                // Per-frame step is axis times deltaTime times speed, e.g. 1 × 0.02 × 5 gives 0.1
                // units.
                float move = Input.GetAxis("Vertical") * Time.deltaTime * cameraMoveSpeed;

                // main camera move
                CalcPos(transform, move);
                CalcPos(farBackground, move);
                CalcPos(middleBackground, move);

                // Tells Update to restore the layers once the button is released.
                isCameraMoving = true;
            }
            return true;
        }
        else
        {
            pressTime = 0f;
            return false;
        }

    }

    /// <summary>
    /// cal camera mouth up-down pos
    /// </summary>
    private void CalcPos(Transform tf, float move)
    {
        float x = tf.position.x;
        // Every transform is clamped around the camera's lastPos.y rather than its own height;
        // e.g. lastPos.y 3 with bound 10 allows -7 to 13.
        float y = Mathf.Clamp(tf.position.y + move, lastPos.y - cameraMoveBound, lastPos.y + cameraMoveBound);
        float z = tf.position.z;
        tf.position = new Vector3(x, y, z);
    }

    /// <summary>
    /// reset position while move, because using axiz move, need keep static.
    /// </summary>
    private void ResetAllPos()
    {
        farBackground.position = farLastPos;
        middleBackground.position = middleLastPos;
    }
}
