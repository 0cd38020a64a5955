/*
 * Runs a boat opponent. It is placed at a per-stage start point, flipped for the left side, and
 * moves along -transform.right only in the play or moveStage states. HitVehicle counts killed
 * penguins: the first kill slows both movement and Spine playback to 60 %, and the second freezes,
 * sinks and tilts the boat. It also pushes any surviving penguins away and destroys everything
 * after the sink.
 */
using UnityEngine;
using Spine.Unity;

public class Boat : Opponent {

    SkeletonAnimation boatSkeleton;
    GameObject pinguin1;
    GameObject pinguin2;

    public float speed;
    /// <summary>
    /// This count is public and Update reads it: at 2 or more the boat stops moving.
    /// </summary>
    public int killedPinguins = 0;

    // Use this for initialization
    void Start ()
    {
        boatSkeleton = GetComponent<SkeletonAnimation>();
        boatSkeleton.skeleton.SetSkin(Utils.SkinName(Utils.CurrentEpisode()));
        if (side != "L")
        {
            transform.position = transform.Find("StartPoints/" + Utils.CurrentLevel() + "/" + GM.Instance.getStageId().ToString()).position;
        }
        else
        {
            transform.position = transform.Find("StartPoints/" + Utils.CurrentLevel() + "/" + GM.Instance.getStageId().ToString() + "_L").position;
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + 180, transform.eulerAngles.z);
        }

        pinguin1 = gameObject.transform.Find("PinguinPosition1").transform.Find("PinguinViking_1").gameObject;
        pinguin2 = gameObject.transform.Find("PinguinPosition2").transform.Find("PinguinViking_2").gameObject;

        SetSortingOrder();
    }

    void HitVehicle()
    {
        killedPinguins++;
        if (killedPinguins == 1)
        {
            // For example, a speed of 100 becomes 60, and the animation slows by the same factor.
            speed *= 0.6f;
            boatSkeleton.timeScale = 0.6f;
        }
        else if (killedPinguins == 2)
        {
            // dieTime is between 8 and 12 s. The boat sinks 150 units over dieTime + 2 s and tilts
            // -70° over dieTime, and its Destroy matches the end of the sink.
            float dieTime = Random.Range(8f, 12f);

            boatSkeleton.timeScale = 0f;
            speed = 0f;

            LeanTween.moveY(gameObject,transform.position.y - 150, dieTime + 2f).setEase(LeanTweenType.easeInQuint);
            LeanTween.rotateZ(gameObject, -70f, dieTime).setEase(LeanTweenType.easeInQuint);

            Destroy(gameObject, dieTime + 2f);

            // A destroyed penguin tests false, so only survivors are animated. Each slides 150
            // local units on X over 10 s and is destroyed together with the boat.
            if (pinguin1)
            {
                LeanTween.moveLocalX(pinguin1, pinguin1.transform.localPosition.x + 150f, 10f).setEase(LeanTweenType.easeInQuint);
                LeanTween.rotateZ(pinguin1, pinguin1.transform.localEulerAngles.z + 10f, dieTime).setEase(LeanTweenType.easeInQuint);
                Destroy(pinguin1, dieTime + 2f);
            }
            if (pinguin2)
            {
                LeanTween.moveLocalX(pinguin2, pinguin2.transform.localPosition.x + 150f, 10f).setEase(LeanTweenType.easeInQuint);
                LeanTween.rotateZ(pinguin2, pinguin2.transform.localEulerAngles.z + 15f, dieTime).setEase(LeanTweenType.easeInQuint);
                Destroy(pinguin2, dieTime + 2f);
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Removes a boat that has fallen far below the play area.
        if (transform.position.y < -1200f)
            Destroy(gameObject);

        
        if (GM.Instance.getState() == GM.States.play || GM.Instance.getState() == GM.States.moveStage)
        {
            // The speed > 0 check also keeps a boat with zero speed still.
            if(killedPinguins < 2 && speed > 0)
                transform.position += -transform.right * Time.deltaTime * speed;
        }

        if (GM.Instance.getState() == GM.States.death)
        {
            // On death only the animation freezes; movement already stops because the state is
            // neither play nor moveStage.
            boatSkeleton.timeScale = 0;
        }
    }
}
