/*
 * Moves the object vertically: Awake places it at startPosition, then each frame Update eases the
 * cached y toward bot or top by a fraction of the remaining distance, with state choosing the
 * target. It drops quickly from offscreen, then alternates slowly between top and bot
 * indefinitely.
 */
using UnityEngine;

public class LogoAnimUpDown : MonoBehaviour
{
    private Vector3 position;

    public Vector3 startPosition = new Vector3(-25, 200);
    public float top = 36f;
    public float bot = 31f;

    /**
    * 	0 => Going to the top Pos.
	* 	1 => Going to bottom Position
	* 	2 => Coming in from offscreen
    **/
    private int state = 2;

    private void Awake()
    {
        transform.position = startPosition;
        position = transform.position;
    }

    private void Update()
    {
        switch(state)
        {
            case 0:
                position.y += (top - position.y) * Time.deltaTime * 0.5f;
                // Easing alone only approaches top without reaching it, so the direction flips one
                // unit short and snaps there; bot works the same way.
                if(position.y >= top-1f)
                {
                    state = 1;
                    position.y = top-1f;
                }
                break;

            case 1:
                position.y += (bot - position.y) * Time.deltaTime * 0.5f;
                if (position.y <= bot+1f)
                {
                    state = 0;
                    position.y = bot+1f;
                }
                break;

            case 2:
                position.y += (bot - position.y) * Time.deltaTime * 2f;
                if (position.y <= bot+1f)
                {
                    state = 0;
                    position.y = bot+1f;
                }
                break;

        }
        transform.position = position;
    }
}
