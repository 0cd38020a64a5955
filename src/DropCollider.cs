using UnityEngine;

/// <summary>
/// Marks the spot where a passing balloon starts its drop.
/// </summary>
public class DropCollider : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
		
	}

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.name == "BalloonCollider")
        {
            // The collider is a child of the balloon, so the message goes to its parent.
            col.transform.parent.SendMessage("DropPointReached");
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
