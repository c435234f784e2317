/*
 * Rotates the object every frame by rotation, scaled by frame time so it is in degrees per second.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    
    public Vector3 rotation = Vector3.zero;

    void Update ()
    {
        transform.Rotate( rotation * Time.deltaTime );
    }
}
