/*
 * Once StartMovement's delay ends, the ball slides along directionVector and spins about Z at a
 * speed that grows every frame, and it destroys itself seven seconds after it starts moving.
 */
using UnityEngine;
using System.Collections;

public class DjBall : MonoBehaviour
{
    private float speed;
    public float increaseSpeed;
    public Transform fallPoint;
    public Vector3 directionVector;

    private float modifierTranslate;
    private float modifierRotate ;

    public bool isMoving;

    void Start()
    {
        speed = 0f;
        modifierTranslate = 4.649557f; //scale ball modifer
        modifierRotate = 3.6f;
    }

    public IEnumerator StartMovement(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (directionVector.x > 0f)
        {
            // Reverses the spin when the ball heads toward positive x.
            modifierRotate *= -1f;
        }
        isMoving = true;

        Destroy(gameObject, 7f);
    }

    void Update()
    {
        if (isMoving)
        {
            transform.position += directionVector * speed * Time.deltaTime * modifierTranslate;
            transform.Rotate(new Vector3(0, 0, 1f * speed * Time.deltaTime * modifierRotate));
            // Speed grows by a fixed step each frame, starting from zero. After n moving frames it
            // equals n times increaseSpeed.
            speed += increaseSpeed;
        }
    }
}
