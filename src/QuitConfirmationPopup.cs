/*
 * Quit confirmation dialog. Showing it activates the object; Yes quits the application, while No
 * or an outside close plays the "morelsdexit" animation and deactivates the popup after 0.2
 * seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class QuitConfirmationPopup : MonoBehaviour 
{
	Button yesButton, noButton;

	public void ShowQuitConfirmationPopup()
	{
		gameObject.SetActive (true);
	}

	public void CloseQuitConfirmationPopup() 
	{
		// A coroutine cannot start on an inactive object, so closing is skipped when the popup is
		// already hidden.
		if (gameObject.activeSelf)
			StartCoroutine(OnButtonClicked(false));
	}

	IEnumerator OnButtonClicked(bool quitConfirmed) 
	{
		if (quitConfirmed)
		{
			Application.Quit();
		}
		else
		{
			Animator frameAnimator = transform.Find("Message").GetComponent<Animator>();
			frameAnimator.Play("morelsdexit");
			// Gives the exit animation 0.2 seconds of scaled time before the object is hidden.
			yield return new WaitForSeconds(0.2f);
			gameObject.SetActive (false);
		}
	}

	void Awake()
	{
		yesButton = transform.Find("Message/Yes").GetComponent<Button> ();
		noButton = transform.Find("Message/No").GetComponent<Button> ();

		yesButton.onClick.AddListener(() => {StartCoroutine(OnButtonClicked(true));});
		noButton.onClick.AddListener(() => {StartCoroutine(OnButtonClicked(false));});
	}
}
