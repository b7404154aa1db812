/*
 * Refreshes the child level tiles from saved progress for the current chapter and returns the tile
 * just before the first locked one. UpdateView runs on every LastUnlockedLevel call rather than on
 * enable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectorUI : MonoBehaviour {

	private LevelUI[] _levelsUI;
	
	private void UpdateView() {
		if (_levelsUI == null || _levelsUI.Length == 0) {
			_levelsUI = GetComponentsInChildren<LevelUI>();
		}
		
		int lvl = 0;
		int chapterIndex = ChaptersController.Instance.CurrentChapterIndex;
		for (int i = 0; i < _levelsUI.Length; i++) {
			// Tiles keep the order in which they are found among the children and are numbered
			// from one, so tile i stands for level i + 1.
			lvl = i + 1;
			LevelUI levelUI = _levelsUI[i].GetComponent<LevelUI>();
			levelUI.unlockedImage.gameObject.SetActive(LevelsController.Instance.IsLevelUnlocked(chapterIndex, lvl));
			levelUI.lockedImage.gameObject.SetActive(!levelUI.unlockedImage.gameObject.activeSelf);
			_levelsUI[i].starParent.gameObject.SetActive(levelUI.unlockedImage.gameObject.activeSelf && LevelsController.Instance.IsLevelPassed(chapterIndex,lvl));
			if (_levelsUI[i].starParent.gameObject.activeSelf) {
				int stars = LevelsController.Instance.GetStarsOfLevel(chapterIndex, lvl);
				Debug.Log("Get total stars: " + stars);
				for (int j = 0; j < stars; j++) {
					levelUI.stars[j].gameObject.SetActive(true);
				}
			}
		}
	}

	public LevelUI LastUnlockedLevel() {
		UpdateView();
		int index = Array.FindIndex(_levelsUI,l => l.lockedImage.gameObject.activeSelf == true);
		// With no locked tile, the last tile is returned; if tile 3 is the first locked one, tile
		// 2 is returned.
		return index == -1  ? _levelsUI[_levelsUI.Length - 1] : _levelsUI[index - 1];
	}
}
