/*
 * Rating prompt. ShowCustomRatePopup stores the requesting object and activates the popup after a
 * delay. Yes records "reviewPosted" in PlayerPrefs and opens the store page for
 * Application.identifier. Both answers play the exit animation and then hand control back by
 * scene: Map calls MapManager.AfterIconUnlock, and Story calls CutsceneManager.LoadMenuScene on
 * the source.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RatePopup : MonoBehaviour 
{
	Button rateYes, rateNo;
    GameObject sourceOfRequest;

    /// <summary>
    /// Runs as a coroutine; the source must carry the component that matches the active scene.
    /// </summary>
    public IEnumerator ShowCustomRatePopup(GameObject source, float delay)
    {
        sourceOfRequest = source;
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(true);
    }

	IEnumerator OnClickRateMobile(bool rateGame) 
	{
        string currentSceneName = SceneManager.GetActiveScene().name;

        if (currentSceneName=="Story")
        {
            // The WaitForSeconds below counts scaled time, so in Story the time scale is set to 1
            // to let the wait finish.
            Time.timeScale = 1;
        }
		if (rateGame) 
		{       
			PlayerPrefs.SetString ("reviewPosted", "yes");

			Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        }	

		Animator rateFrameAnimator = transform.Find("RateMessage").GetComponent<Animator>();
		rateFrameAnimator.Play ("morelsdexit");
		yield return new WaitForSeconds(0.2f);
			
        if (currentSceneName=="Map")
        {
            sourceOfRequest.GetComponent<MapManager>().AfterIconUnlock();
        }
        else if (currentSceneName == "Story")
        {
            sourceOfRequest.GetComponent<CutsceneManager>().LoadMenuScene();
        }
	}

	void Awake()
	{
		rateYes = transform.Find("RateMessage/Yes").GetComponent<Button> ();
		rateNo = transform.Find("RateMessage/No").GetComponent<Button> ();
			
        rateYes.onClick.AddListener(() => {StartCoroutine(OnClickRateMobile(true));});
        rateNo.onClick.AddListener(() => {StartCoroutine(OnClickRateMobile(false));});
	}
}
