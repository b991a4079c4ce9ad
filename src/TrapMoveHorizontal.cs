/*
 * Moves the object back and forth along x, between its start plus moveLeft and its start plus
 * moveRight, at moveSpeed units per second, beginning rightward.
 */
using UnityEngine;

public class TrapMoveHorizontal : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 1.5f;
    [SerializeField] private float moveRight = 4f;
    [SerializeField] private float moveLeft;
    private float startX;
    private float[] boundX;
    private string dir;

    void Awake()
    {
        startX = transform.position.x;
        // With a start x of 10 and the default values, the bounds are 10 and 14; moveLeft must be
        // negative for the object to travel left of its start.
        boundX = new float[]{startX + moveLeft, startX + moveRight};
        dir = "right";
    }

    void Update()
    {
        var spd = moveSpeed * Time.deltaTime;
        var nPos = transform.position;
        if(dir == "right"){
            nPos.x += spd;
            if(nPos.x >= boundX[1]){
                dir = "left";   
                nPos.x = boundX[1];             
            }
        }else{
            nPos.x -= spd;
            if(nPos.x <= boundX[0]){
                dir = "right";  
                nPos.x = boundX[0];
            }
        }
        transform.position = nPos;
    }
}
