/*
 * On the menu's game-end event, fades fadeInBackground in over 3 seconds. It then hides every
 * object in disableObjects, shows storyObject, and fades fadeOutBackground out over 3 seconds
 * before deactivating it. Subclasses override the virtual methods and call base to keep this
 * subscription and fade.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameEndManager : MonoBehaviour {
    public GameObject[] disableObjects;
    public GameObject storyObject;
    public Image fadeInBackground;
    public Image fadeOutBackground;

    public virtual void OnEnable()
    {
        GameMenuBehaviour.OnGameEnd += OnGameEnd;
    }

    public virtual void OnDisable()
    {
        GameMenuBehaviour.OnGameEnd -= OnGameEnd;
    }

    public virtual void OnGameEnd()
    {
	    fadeInBackground.gameObject.SetActive(true);
		fadeInBackground.DOFade(1f, 3f).OnComplete(() =>
		{
			// Runs in the fade's completion callback, so objects vanish only once the fade-in has
			// finished.
			for (int i = 0; i < disableObjects.Length; i++)
			{
				disableObjects[i].SetActive(false);
			}
			storyObject.SetActive(true);
			fadeOutBackground.DOFade(0f, 3f).OnComplete(() =>
			{
				fadeOutBackground.gameObject.SetActive(false);
			});
		});
    }
}
