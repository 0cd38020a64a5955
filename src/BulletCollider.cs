/*
 * Forwards each 2D trigger hit on this object to the BulletCollision on its parent, passing the
 * other object and itself.
 */
using UnityEngine;

public class BulletCollider : MonoBehaviour
{
    
    BulletCollision bulletCollision;
    void Start()
    {
        bulletCollision = transform.parent.GetComponent<BulletCollision>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        bulletCollision.ColliderCollision(col.gameObject, gameObject);
    }
}
