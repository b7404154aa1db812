/*
 * Zooms a screenshot picked through ScreenshotProperties.OnPhotoSelected and later restores it.
 * Selection stores where the photo sat, moves it into the scroll rect as its content, adds
 * PhotoZoomPinch, scales it to 1.7 and fades the background to 0.75 alpha. EndPhotoZooming
 * reverses each step and clears the scroll rect in the tween's completion callback. It reads
 * scrollRect.content and the stored fields, so it needs a prior selection. All tweens use
 * SetUpdate(true), so they ignore Unity's time scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InstagramScaleImage : MonoBehaviour
{
	public ScrollRect scrollRect;

	private Image _backgroundImage;
	private Transform _previousParent;
	private int _previousSiblingIndex;
	public float fadeDuration = 0.1f;

	private Vector2 _previousPosition = Vector2.zero;
	public Color backTargetColor = Color.black;

	void Awake()
	{
        // The scroll rect's own Image serves as the dimming backdrop behind the zoomed photo.
        _backgroundImage = scrollRect.GetComponent<Image>();
    }

	void OnEnable()
	{
		// Subscribed only while enabled, so a disabled instance ignores selections.
		ScreenshotProperties.OnPhotoSelected += OnPhotoSelected;
	}


	void OnDisable()
	{
		ScreenshotProperties.OnPhotoSelected -= OnPhotoSelected;
	}

	/// <summary>
	/// Parent, place among its siblings and local position are stored so EndPhotoZooming can put
	/// the photo back.
	/// </summary>
	void OnPhotoSelected(RectTransform photo)
	{
		_previousParent = photo.parent;
		_previousSiblingIndex = photo.GetSiblingIndex();
		_previousPosition = photo.localPosition;

        // Blocks a second selection of the same photo while zoomed; the completion callback turns
        // it back on.
        photo.GetComponent<Button>().interactable = false;

        photo.gameObject.AddComponent<PhotoZoomPinch>();

        scrollRect.gameObject.SetActive(true);
        // SetParent keeps world position by default, so the photo starts where it was before
        // scaling up.
        photo.SetParent(scrollRect.transform);
        scrollRect.content = photo;

        _backgroundImage.DOFade(0.75f, fadeDuration).SetUpdate(true);
        photo.DOScale(1.7f, fadeDuration).SetUpdate(true);
	}

    public void EndPhotoZooming()
    {
        scrollRect.content.SetParent(_previousParent);
        scrollRect.content.SetSiblingIndex(_previousSiblingIndex);

        Destroy(scrollRect.content.GetComponent<PhotoZoomPinch>());

        Sequence s = DOTween.Sequence();
        s.SetUpdate(true);

        // Append starts the sequence and each Join runs alongside it, so moving, scaling and
        // fading take fadeDuration together.
        s.Append(scrollRect.content.DOAnchorPos(_previousPosition, fadeDuration, true));
        s.Join(scrollRect.content.DOScale(1f, fadeDuration));
        s.Join(_backgroundImage.DOFade(0f, fadeDuration).OnComplete(() =>
                                                             {
                                                                 // Set again after the tween so the exact stored
                                                                 // local position wins over the snapped anchored
                                                                 // position.
                                                                 scrollRect.content.localPosition = _previousPosition;
                                                                 scrollRect.content.GetComponent<Button>().interactable = true;
                                                                 scrollRect.content = null;

                                                                 scrollRect.gameObject.SetActive(false);
                                                             }));
    }
}
