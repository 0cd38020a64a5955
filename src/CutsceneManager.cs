using UnityEngine;

/// <summary>
/// The Story scene: the story plays for storyLength seconds, or until the player presses a key,
/// a pad button or touches the screen (after the first half second). Then the map opens, where
/// the slot's first level waits. A player in the plus run, who has finished the game once, is
/// first asked for a rating (time stands still meanwhile) unless a review was already posted; the
/// popup then calls LoadMenuScene.
/// </summary>
public class CutsceneManager : MonoBehaviour
{
    public float storyLength = 30f;
    public RatePopup ratePopup;

    float elapsed;
    bool ended;

    void Update()
    {
        if (ended)
        {
            return;
        }
        elapsed += Time.deltaTime;
        bool skipped = elapsed > 0.5f && (Input.anyKeyDown || Utils.AnyKeyPad() || Input.touchCount > 0);
        if (elapsed >= storyLength || skipped)
        {
            EndStory();
        }
    }

    void EndStory()
    {
        ended = true;
        SavedData savedData = (SavedData)Resources.Load("SavedData/NewSavedData");
        if (ratePopup != null && savedData.slotFields.isPlus && PlayerPrefs.GetString("reviewPosted") != "yes")
        {
            StartCoroutine(ratePopup.ShowCustomRatePopup(gameObject, 0f));
            Time.timeScale = 0f;
        }
        else
        {
            LoadMenuScene();
        }
    }

    /// <summary>
    /// Goes on to the level select menu, the Map scene (its canvas is the "Main Menu"): the title
    /// menu would send a slot whose story is not yet done straight back here.
    /// </summary>
    public void LoadMenuScene()
    {
        GameObject.Find("Loading").GetComponent<Loading>().LoadScene("Map");
    }
}
