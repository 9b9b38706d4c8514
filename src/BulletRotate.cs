/*
 * Spins its object about z at a random speed between minSpeed and maxSpeed degrees per second. The
 * spin is reversed when an integer roll of 0 to 100 falls below 50.
 */
using UnityEngine;

public class BulletRotate : MonoBehaviour
{
    [SerializeField]
    private float minSpeed = 10.0f;
    [SerializeField]
    private float maxSpeed = 30.0f;
    private float rotateSpeed;

    private void Start()
    {
        rotateSpeed = Random.Range(minSpeed, maxSpeed);
        if (Random.Range(0 ,101) < 50)
        {
            rotateSpeed *= -1.0f;
        }
    }

    private void Update()
    {
        transform.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
    }
}
