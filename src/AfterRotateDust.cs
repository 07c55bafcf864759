/*
 * Plays a particle burst at a shape's position once that shape finishes rotating.
 */
using UnityEngine;
public class AfterRotateDust : MonoBehaviour
{
    ParticleSystem ps;
    private void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }
    public void OnRotateFinish(Shape shape)
    {
        // Only x and z follow the shape, so the emitter keeps its own height.
        transform.position = new Vector3(shape.transform.position.x, transform.position.y, shape.transform.position.z);
        ps.Play();
    }
}
