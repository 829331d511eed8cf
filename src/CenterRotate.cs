/*
 * Spins this object five degrees clockwise about z on every frame.
 */
using UnityEngine;

public class CenterRotate : MonoBehaviour
{
    public CenterRotate()
    {

    }
    void Update()
    {
        transform.Rotate(0, 0, -5);
    }
}
