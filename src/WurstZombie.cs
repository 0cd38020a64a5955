/*
 * Sets up a zombie enemy. Start maps animation names to movement speeds, where only walking moves.
 * It then sets the animations, skin, random hair, glasses and mustache attachments, and spawns the
 * zombie. In three stages a scripted LeanTween path replaces the MovementLine walking that Update
 * otherwise runs.
 */
using UnityEngine;

public class WurstZombie : Enemy
{
    public bool tutorial;


    // Use this for initialization
    void Start () {

        enemy = gameObject;

        // Death, kill and empty states map to 0, so the zombie stands still during them.
        stateMovement.Add("headshot death",        0);
        stateMovement.Add("body death",            0);
        stateMovement.Add("<none>",                0);
        stateMovement.Add("kill player 1",         0);
        stateMovement.Add("walking",        speed);

        SetSkeletonAnimations(true);
        SetSkin();
        RandomAttachment("hair_hat", false);
        RandomAttachment("glasses", true);
        RandomAttachment("mustache", true);
        DisableBones();

        SpawnEnemyAtPoint();

        if (Utils.CurrentLevelStage() == "2.1_4")
        {
            // Over 0–2 s it moves to x 5975. At 2 s it tilts -30° and moves to (5330, 120.7) over
            // 4 s. At 6 s it levels out, then moves to x 5100 by 8 s.
            LeanTween.moveX(gameObject, 5975f, 2f);
            LeanTween.rotate(gameObject, new Vector3(0f, 0f, -30f), 0.2f).setDelay(2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.move(gameObject, new Vector3(5330f, 120.7f, 0f), 4f).setDelay(2f);
            LeanTween.rotate(gameObject, new Vector3(0f, 0f, 0f), 0.2f).setDelay(6f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveX(gameObject, 5100f, 2f).setDelay(6f);
        }
        else if (Utils.CurrentLevelStage() == "3.1_2")
            LeanTween.move(gameObject, new Vector3(1398f, -193f, 0f), 6f);
        else if (Utils.CurrentLevelStage() == "3.1_4")
            LeanTween.move(gameObject, new Vector3(5524f, 386f, 0f), 6f);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Removes a zombie that has fallen below the play area.
        if (transform.position.y < -1200f)
            Destroy(gameObject);

        // This stage list must match the scripted stages in Start, or MovementLine would fight the
        // tweens.
        if (Utils.CurrentLevelStage() != "2.1_4" && Utils.CurrentLevelStage() != "3.1_2" && Utils.CurrentLevelStage() != "3.1_4")
            MovementLine();

        OnDeathStop();
    }
}
