/*
 * Rotates the home's transform about z while rotation is on, starting from Init; the door pauses
 * and resumes it. Radius is half the x world scale of a reference transform, so a scale of 4 gives
 * 2.
 */
using UnityEngine;

public class Home : MonoBehaviour
{
    [SerializeField]
    private Transform rotateTrans;
    [SerializeField]
    private float rotateSpeed = -20.0f;
    private bool isRotating;

    [SerializeField]
    private Transform radiusRefTrans;
    public float Radius
    {
        get
        {
            return radiusRefTrans.lossyScale.x / 2.0f;
        }
    }

    public void Init()
    {
        StartRotate();
    }

    private void Update()
    {
        if (isRotating)
        {
            // rotateSpeed is in degrees per second: the default -20 turns 20 degrees each second
            // in the negative direction.
            rotateTrans.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
        }
    }

    public void StartRotate()
    {
        if (! isRotating)
        {
            isRotating = true;
        }
    }

    public void StopRotate()
    {
        if (isRotating)
        {
            isRotating = false;
        }
    }
}
