/*
 * Shows a score as one Text digit per child named n0 to n9, with n0 holding the ones digit, and
 * can hide the leading zeros.
 */
using UnityEngine;
using UnityEngine.UI;

public class Points : MonoBehaviour
{
    public void UpdateScore(long score, bool withoutLeadingZeros)
    {  
        // Pads to ten digits and reverses, so index n is the digit worth 10^n; 4205 gives
        // "0000004205", reversed "5024000000", so n0=5, n1=0, n2=2, n3=4.
        string newScore = Utils.ReverseString(score.ToString("D" + (10).ToString()));

        for (int n = 0; n < 10; n++)
        {
            if (transform.Find("n" + n.ToString()) != null)
            {
                transform.Find("n" + n.ToString()).gameObject.SetActive(true);
                transform.Find("n" + n.ToString()).gameObject.GetComponent<Text>().text = newScore[n].ToString();
                    
            }
        }

        if (withoutLeadingZeros) 
        {
            // Hides digits from the top down until the first nonzero one, so 4205 hides n9 to n4;
            // n0 is never reached, so a score of 0 still shows "0".
            for (int n = 10; n > 0; n--)
            {
                if (transform.Find("n" + n.ToString()) != null)
                {
                    if (newScore[n].ToString() == "0") 
                    {
                        transform.Find("n" + n.ToString()).gameObject.SetActive(false);
                    }
                    else break;        
                }
            }
        }
    }
}
