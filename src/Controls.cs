using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Aiming sensitivity panel: the main menu's "Menu_Controls", the pause menu's controls panel and,
/// through ControlsMobile, the mobile settings. The row "SensitivityY" holds Button, Left, Right and
/// Option; Left and Right step the stored value (PlayerPrefs, key from Menu.SensitivityType) and the
/// game and the spear pick it up at once. It is a Menu to share the menu helpers, but it replaces
/// Menu's Start and Update, since a panel has none of the main menu's buttons.
/// </summary>
public class Controls : Menu
{
    public Button sensitivityY, sensitivityYLeft, sensitivityYRight;
    public Text sensitivityYOption;
    // Set in the main menu scene, where there is no spear to update.
    public bool isMenu;

    const float clickStep = 0.2f;
    const float padStep = 0.5f;
    const float minSensitivity = 1f;
    const float maxSensitivity = 10f;

    // Set by Activate while the panel is the open menu page; pad left/right then change the value.
    bool activated;

    public override void Start()
    {
        // A panel opened before its first frame was already set up by its opener.
        if (sensitivityY == null)
        {
            Initialize();
        }
    }

    public void Initialize()
    {
        if (SceneManager.GetActiveScene().name == "Menu")
        {
            isMenu = true;
        }

        sensitivityY = transform.Find("SensitivityY/Button").GetComponent<Button>();
        sensitivityYLeft = transform.Find("SensitivityY/Left").GetComponent<Button>();
        sensitivityYRight = transform.Find("SensitivityY/Right").GetComponent<Button>();
        sensitivityYOption = transform.Find("SensitivityY/Option").GetComponent<Text>();

        sensitivityYLeft.onClick.RemoveAllListeners();
        sensitivityYRight.onClick.RemoveAllListeners();
        sensitivityYLeft.onClick.AddListener(delegate { OnClickSensitivity("Y", -clickStep, sensitivityYOption, false); });
        sensitivityYRight.onClick.AddListener(delegate { OnClickSensitivity("Y", clickStep, sensitivityYOption, false); });

        sensitivityYOption.text = CurrentSensitivity("Y").ToString("F1");
    }

    /// <summary>
    /// Opens the panel for input: the sensitivity row gets the selection, and on a pad its arrows
    /// are highlighted.
    /// </summary>
    public void Activate()
    {
        if (eventSystem == null)
        {
            eventSystem = FindObjectOfType<EventSystem>();
        }
        activated = true;
        Utils.SelectOption(eventSystem, sensitivityY.gameObject);
        if (ControllerManager.Instance.getPad())
        {
            HighlightSetting(sensitivityY.gameObject);
        }
    }

    /// <summary>
    /// Adds delta to the stored sensitivity of the axis, rounded to one decimal and kept within 1
    /// to 10, shows it in option and hands it to GM, the touch input and, in a level, the spear.
    /// withHighlight also highlights the row, as pad navigation does.
    /// </summary>
    public void OnClickSensitivity(string axis, float delta, Text option, bool withHighlight)
    {
        string key = SensitivityType(axis);
        float current = PlayerPrefs.GetFloat(key);
        float sensitivity = Mathf.Clamp(Mathf.Round((current + delta) * 10f) / 10f, minSensitivity, maxSensitivity);

        if (!Mathf.Approximately(sensitivity, current))
        {
            Utils.FSound("change setting");
        }
        PlayerPrefs.SetFloat(key, sensitivity);
        option.text = sensitivity.ToString("F1");

        GM.Instance.InitializeSensitivity();
        ControllerManager.Instance.SetSensitivityTouch(GM.Instance.getSensitivity("mobile", "Y"));
        if (!isMenu)
        {
            Utils.Speer().GetComponent<Speer>().SetSensitivity();
        }

        if (withHighlight)
        {
            HighlightSetting(sensitivityY.gameObject);
        }
    }

    void Update()
    {
        if (activated && ControllerManager.Instance.getPad())
        {
            if (Utils.MenuLeft())
            {
                OnClickSensitivity("Y", -padStep, sensitivityYOption, true);
            }
            else if (Utils.MenuRight())
            {
                OnClickSensitivity("Y", padStep, sensitivityYOption, true);
            }
        }
    }

    void OnDisable()
    {
        activated = false;
    }
}
