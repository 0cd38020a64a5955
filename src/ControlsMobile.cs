/*
 * Binds the mobile vertical-sensitivity widgets to click handlers, taking them from this object's
 * children or from a tutorial panel under the stage start points. Each initializer finds left and
 * right buttons and an option text, clears old listeners so repeated setup does not stack
 * handlers, binds the buttons to OnClickSensitivity with opposite step signs, and shows the
 * current value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class ControlsMobile : Controls {
	public ControlsMobile() { }
	
	//----------------------------------------------
	public GameObject GetSensitivityYButton(){
		return sensitivityY.gameObject;
	}

	//----------------------------------------------
	public void InitializeControlsMobile() {
		// Only a scene named Menu sets isMenu here; other scenes leave it unchanged.
		if (SceneManager.GetActiveScene().name == "Menu") {
			isMenu = true;
		}

		sensitivityY = transform.Find ("SensitivityY/Button").GetComponent<Button> ();
		sensitivityYLeft = transform.Find ("SensitivityY/Left").GetComponent<Button> ();
		sensitivityYRight = transform.Find ("SensitivityY/Right").GetComponent<Button> ();
		sensitivityYOption = transform.Find ("SensitivityY/Option").GetComponent<Text> ();

		// Listeners
		sensitivityYLeft.onClick.RemoveAllListeners ();
		sensitivityYRight.onClick.RemoveAllListeners ();

		float minimumSensitivityChange = 0.2f;

		//SensitivityY
		sensitivityYLeft.onClick.RemoveAllListeners ();
		sensitivityYRight.onClick.RemoveAllListeners ();

		// Left passes -0.2 and right +0.2, so each click moves Y by one step.
		sensitivityYLeft.onClick.AddListener(delegate{OnClickSensitivity("Y", -minimumSensitivityChange, sensitivityYOption, false);});
		sensitivityYRight.onClick.AddListener(delegate{OnClickSensitivity("Y", minimumSensitivityChange, sensitivityYOption, false);});

		// F1 shows one decimal, so a value of 2 displays as 2.0.
		sensitivityYOption.text = CurrentSensitivity("Y").ToString("F1");
	}

	public void InitializeControlsMobileTutorial(){
		// The search starts from the stage start-points object, and sensitivityY is not
		// reassigned.
		Transform content = Utils.StartPointsAtStage().transform.Find ("Tutorial/Sensitivity/Text 2");

		sensitivityYLeft = content.Find ("Left").GetComponent<Button> ();
		sensitivityYRight = content.Find ("Right").GetComponent<Button> ();
		sensitivityYOption = content.Find ("Option").GetComponent<Text> ();

		// Listeners
		sensitivityYLeft.onClick.RemoveAllListeners ();
		sensitivityYRight.onClick.RemoveAllListeners ();

		// The tutorial uses a coarser step of 0.5.
		float minimumSensitivityChange = 0.5f;

		//SensitivityY
		sensitivityYLeft.onClick.AddListener(delegate{OnClickSensitivity("Y", -minimumSensitivityChange, sensitivityYOption, false);});
		sensitivityYRight.onClick.AddListener(delegate{OnClickSensitivity("Y", minimumSensitivityChange, sensitivityYOption, false);});

		sensitivityYOption.text = CurrentSensitivity("Y").ToString("F1");
	}
}
