/*
 * Passes its PictureProperties to a static event when a Blob-tagged object enters, and raises a
 * second static event when it leaves. On a finish-level trigger the picture name is rebuilt first
 * from the current chapter and level.
 */
using UnityEngine;

public class InstagramTrigger : MonoBehaviour
{
    public bool isFinishLvl;

    public PictureProperties instagramPictureProperties;

    public static event Callback<PictureProperties> OnInstagramTriggerEnter;

    public static event Callback OnInstagramTriggerExit;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            if (this.isFinishLvl)
            {
                // Levels are numbered across chapters, with a 1-based chapter index. With 10
                // levels per chapter, chapter 2 level 3 gives (2−1)·10+3 = 13, so the name becomes
                // "level_13".
                this.instagramPictureProperties.pictureOrFriendName =
                    string.Format("level_{0}", (GameMenuBehaviour.Instance.CurrentChapterIndex - 1) * LevelsController.levels + GameMenuBehaviour.Instance.CurrentLevelIndex);
            }
            if (InstagramTrigger.OnInstagramTriggerEnter != null)
            {
                InstagramTrigger.OnInstagramTriggerEnter(this.instagramPictureProperties);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Blob") && InstagramTrigger.OnInstagramTriggerExit != null)
        {
            InstagramTrigger.OnInstagramTriggerExit();
        }
    }
}
