/*
 * Holds one chapter card's inspector references and unlock requirement. StarsCount stores a value
 * and writes it to the label against a fixed total.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterUI : MonoBehaviour
{

    public string chapterName;
    public ChapterID chapterIndex;
    public Animator baseAnimator;
    public RectTransform lockedRect;
    public LevelSelectorUI levelsParent;
    public Text starsCount;
    public Text lockedText;
    public Text starsUnlockCount;
    public int starsToUnlock;
    private int _starsCount;

    public int StarsCount
    {
        get
        {
            return _starsCount;
        }
        set
        {
            if (_starsCount != value)
            {
                _starsCount = value;
            }
            if (starsCount != null)
            {
                // The label is rewritten on every set, even when the value is unchanged. The
                // denominator is always 15, e.g. 7 becomes "7/15".
                starsCount.text = string.Format("{0}/{1}", _starsCount.ToString(), 15);
            }
        }
    }
}
