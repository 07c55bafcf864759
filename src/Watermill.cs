/*
 * Spins this object continuously about its local axes.
 */
using UnityEngine;

public class Watermill : MonoBehaviour {

    public Vector3 rotationSpeed = new Vector3(0, 1, 0);

    private void Update()
    {
        // Each component of rotationSpeed is degrees per second on that axis.
        transform.Rotate(rotationSpeed.x * Time.smoothDeltaTime, rotationSpeed.y * Time.smoothDeltaTime, rotationSpeed.z * Time.smoothDeltaTime);
    }
}
