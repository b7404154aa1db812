/*
 * Inspector references for one level tile, read by the level selector.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUI : MonoBehaviour {

	public int lvlIndex;

	public Image lockedImage;
	public Image unlockedImage;
	public RectTransform starParent;

	public Image[] stars;

	public MissionInfo[] missions;
}
