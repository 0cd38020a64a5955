/*
 * Shows a new random digit on this object's Text every frame while isCounting is true; Start must
 * cache the Text first.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndScreenPoints : MonoBehaviour {
    
    private Text pointText;
    public string digit;
    public bool isCounting = false;
    // Use this for initialization
    void Start () {
        pointText = GetComponent<Text>();
    }

    void ChangeRandom()
    {
        // Integer Random.Range excludes its upper bound, so this yields 0 through 9.
        int digit = Random.Range(0, 10);
        pointText.text = digit.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        // When isCounting is false, the last digit stays on screen.
        if (isCounting)
        {
            ChangeRandom();
        }
    }
        

}
