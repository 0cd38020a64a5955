/*
 * Runs two gamepad tutorial overlays built from UI Images and Texts, fading their pieces in one at
 * a time and fading them all out together. ShowThrowSpeerTutorial and ShowTrispeerTutorial are
 * public coroutines that activate a background object, set every piece to alpha 0, then raise the
 * alpha of one piece at a time, pausing m_SequenceDuration between groups. Update only checks for
 * the dismiss press while m_SpeerTutorialRunning is true, and this class only ever clears that
 * flag. The Stop coroutines call GM.Instance.stopTutorial, fade every piece from alpha 1 to 0 and
 * then deactivate the background.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using InControl;

public class TutorialGamePad : MonoBehaviour
{
	//Core components and values
	[Header("Core Stuff")]
	public bool m_DebugMode;

	//Mechanics
	[Header("Mechanics")]
	public bool m_SpeerTutorialRunning;

	/// <summary>
	/// Seconds each single fade takes. Each frame adds deltaTime / m_FadeInDuration to the alpha,
	/// so with 0.5 at 60 fps a frame adds about 0.033 and one fade lasts about 30 frames.
	/// </summary>
	public float m_FadeInDuration;
	/// <summary>
	/// Pause in seconds that follows a group of fades before the next group starts.
	/// </summary>
	public float m_SequenceDuration;

	//References
	[Header ("Throw Speer Tutorial Components")]
	public Image m_ThrowSpeerBackground;
	public Image m_ThrowStep1Image;
	public Text m_ThrowStep1Text;
	public Image m_ThrowSpeeDivider1;
	public Image m_ThrowStep2Image;
	public Text m_ThrowStep2Text;

	[Header ("Trispeer Tutorial Components")]
	public Image m_TrispeerBackground;
	public Image m_TrispeerStep1Image;
	public Text m_TrispeerStep1Text;
	public Image m_TrispeerDivider1;
	public Image m_TrispeerStep2Image;
	public Text m_TrispeerStep2Text;
	public Image m_TrispeerDivider2;
	public Image m_TrispeerStep3Image;
	public Text m_TrispeerStep3Text;

	/// <summary>
	/// Clears the flag before any Update can read it.
	/// </summary>
	void Awake()
	{
		m_SpeerTutorialRunning = false;
	}

	// Use this for initialization
	void Start()
	{
		// Hides both overlays so neither shows until a Show coroutine activates its background
		// again.
		DeactivateEverything();
	}
	
	void Update()
	{
		//End Tutorial
		if (m_SpeerTutorialRunning && InputManager.ActiveDevice.Action1.WasPressed)
		{
			m_SpeerTutorialRunning = false;
			// The flag is cleared before the coroutine starts so that later frames cannot start
			// another stop coroutine. Starting it by name also lets StopCoroutine stop it by that
			// name.
			StartCoroutine("StopThrowSpeerTutorial");
		}
	
	}

	void DeactivateEverything()
	{
		m_ThrowSpeerBackground.gameObject.SetActive(false);
		m_TrispeerBackground.gameObject.SetActive(false);
	}

	public IEnumerator ShowThrowSpeerTutorial()
	{
		if (m_DebugMode)
		{
			Debug.Log("Starting Throw Speer Tutorial");
		}

		float currentAlpha = 0;
		
		//Background
		do
		{
			// This loop runs once, because activeSelf is already true after SetActive(true). It
			// shows the background with all six pieces at alpha 0 and waits one frame before the
			// first fade.
			m_ThrowSpeerBackground.gameObject.SetActive(true);
			Color newColor = new Color(1,1,1, currentAlpha);
			
			m_ThrowSpeerBackground.color = newColor;
			m_ThrowStep1Text.color = newColor;
			m_ThrowStep1Image.color = newColor;
			m_ThrowSpeeDivider1.color = newColor;
			m_ThrowStep2Text.color = newColor;
			m_ThrowStep2Image.color = newColor;

			// Each fade loop yields once, so the alpha rises one step per frame.
			yield return new WaitForEndOfFrame();
		} while (m_ThrowSpeerBackground.gameObject.activeSelf != true);

		do
		{
			// The last step can overshoot 1. For example, 0.98 + 0.033 gives about 1.013, and this
			// sequence keeps that value.
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_ThrowSpeerBackground.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		yield return new WaitForSeconds(m_SequenceDuration);
		
		//Step 1 Text
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_ThrowStep1Text.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		
		//Step 1 Image
		currentAlpha = 0;
		// The step image fades right after its text with no pause, and the pause follows the
		// image.
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_ThrowStep1Image.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		yield return new WaitForSeconds(m_SequenceDuration);
		
		//Divider 1
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_ThrowSpeeDivider1.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		yield return new WaitForSeconds(m_SequenceDuration);
		
		//Step 2 Text
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_ThrowStep2Text.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		
		//Step 2 Image
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_ThrowStep2Image.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);

	}

	public IEnumerator StopThrowSpeerTutorial()
	{
		// Waits 1.5 s after the press before ending tutorial mode and starting the fade-out.
		yield return new WaitForSeconds(1.5f);
		GM.Instance.stopTutorial();

		// The fade starts from 1 for every piece, whatever alpha that piece had reached, so a
		// piece that had not yet faded in jumps to nearly full before fading.
		float currentAlpha = 1.0f;
		Color newColor = new Color(1,1,1, currentAlpha);

		do
		{
			currentAlpha -= Time.deltaTime * (1 / m_FadeInDuration);
			
			newColor = new Color(1,1,1, currentAlpha);
			
			m_ThrowSpeerBackground.color = newColor;
			m_ThrowStep1Text.color = newColor;
			m_ThrowStep1Image.color = newColor;
			m_ThrowSpeeDivider1.color = newColor;
			m_ThrowStep2Text.color = newColor;
			m_ThrowStep2Image.color = newColor;
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha > 0.0f);
		// Deactivating the background hides the overlay until the next Show call activates it.
		m_ThrowSpeerBackground.gameObject.SetActive(false);
	}

	public IEnumerator ShowTrispeerTutorial()
	{
		if (m_DebugMode)
		{
			Debug.Log("Starting Tri Tutorial");
		}

		// Activates the overlay and zeroes all nine pieces before the first yield, so they all
		// start invisible in the same frame.
		m_TrispeerBackground.gameObject.SetActive(true);


		float currentAlpha = 0f;
		
		m_TrispeerBackground.color = new Color(1,1,1, currentAlpha);
		m_TrispeerStep1Image.color = new Color(1,1,1, currentAlpha);
		m_TrispeerStep1Text.color = new Color(1,1,1, currentAlpha);
		m_TrispeerDivider1.color = new Color(1,1,1, currentAlpha);
		m_TrispeerStep2Image.color = new Color(1,1,1, currentAlpha);
		m_TrispeerStep2Text.color = new Color(1,1,1, currentAlpha);
		m_TrispeerDivider2.color = new Color(1,1,1, currentAlpha);
		m_TrispeerStep3Image.color = new Color(1,1,1, currentAlpha);
		m_TrispeerStep3Text.color = new Color(1,1,1, currentAlpha);
		
		//Background
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_TrispeerBackground.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		// Sets the alpha to exactly 1 after each fade loop, because the last step can overshoot.
		// Every Trispeer piece gets the same reset.
		m_TrispeerBackground.color = new Color(1,1,1, 1);

		yield return new WaitForSeconds(m_SequenceDuration);
		
		//Step 1 Text
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			
			m_TrispeerStep1Text.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		m_TrispeerStep1Text.color = new Color(1,1,1, 1);

		//Step 1 Image
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_TrispeerStep1Image.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		m_TrispeerStep1Image.color = new Color(1,1,1, 1);

		yield return new WaitForSeconds(m_SequenceDuration);
		
		//Divider 1
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_TrispeerDivider1.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		m_TrispeerDivider1.color = new Color(1,1,1, 1);

		yield return new WaitForSeconds(m_SequenceDuration);
		
		//Step 2 Text
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_TrispeerStep2Text.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		m_TrispeerStep2Text.color = new Color(1,1,1, 1);

		//Step 2 Image
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_TrispeerStep2Image.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		m_TrispeerStep2Image.color = new Color(1,1,1, 1);

		yield return new WaitForSeconds(m_SequenceDuration);
		
		//Divider 2
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_TrispeerDivider2.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		m_TrispeerDivider2.color = new Color(1,1,1, 1);
			
		yield return new WaitForSeconds(m_SequenceDuration);
		
		//Step 3 Text
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_TrispeerStep3Text.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		m_TrispeerStep3Text.color = new Color(1,1,1, 1);

		//Step 3 Image
		currentAlpha = 0;
		do
		{
			currentAlpha += Time.deltaTime * (1 / m_FadeInDuration);
			m_TrispeerStep3Image.color = new Color(1,1,1, currentAlpha);
			
			yield return new WaitForEndOfFrame();
		} while (currentAlpha < 1.0f);
		m_TrispeerStep3Image.color = new Color(1,1,1, 1);


	}

	/// <summary>
	/// Unlike the throw version, this calls GM immediately with no delay, and this class never
	/// starts it.
	/// </summary>
	public IEnumerator StopTrispeerTutorial()
	{
		GM.Instance.stopTutorial();

		float currentAlpha = 1.0f;
		Color newColor = new Color(1,1,1, currentAlpha);
		
		do
		{
			currentAlpha -= Time.deltaTime * (1 / m_FadeInDuration);
			
			newColor = new Color(1,1,1, currentAlpha);
			
			// All nine pieces share one colour each frame, so they fade out in step.
			m_TrispeerBackground.color = newColor;
			m_TrispeerStep1Image.color = newColor;
			m_TrispeerStep1Text.color = newColor;
			m_TrispeerDivider1.color = newColor;
			m_TrispeerStep2Image.color = newColor;
			m_TrispeerStep2Text.color = newColor;
			m_TrispeerDivider2.color = newColor;
			m_TrispeerStep3Image.color = newColor;
			m_TrispeerStep3Text.color = newColor;

			yield return new WaitForEndOfFrame();
			
		} while (currentAlpha > 0.0f);

		// Runs after the alpha reaches 0 or below, and hides the Trispeer overlay.
		m_TrispeerBackground.gameObject.SetActive(false);

	}

}
