/*
 * Pinch-zooms a photo while one-finger drags keep scrolling the parent ScrollRect. Pointer down
 * and up maintain a map from pointer ids to their latest positions. Each drag updates that map,
 * then grows or shrinks the image when at least two pointers are down, depending on whether the
 * first two moved apart or together. With fewer than two pointers, the drag is forwarded to the
 * ScrollRect, as are begin and end drag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PhotoZoomPinch : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
{
	public float maxScale = 2.5f;

	private float _currentDistance;

	private RawImage _image;

	private Dictionary<int, Vector2> _pointers = new Dictionary<int, Vector2>();

	private float _minScale;

	private Vector2 _startScale = Vector2.one;

	private ScrollRect _scrollRect;

	private void Start()
	{
		_scrollRect = GetComponentInParent<ScrollRect>();
		_image = GetComponentInParent<RawImage>();
		// The starting x scale becomes the lower clamp for both axes, so the photo never zooms out
		// past its initial size.
		_minScale = _image.rectTransform.localScale.x;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// At most three pointers are tracked, and a pointer id that is already present is ignored.
		if (_pointers.Count < 3 && !_pointers.ContainsKey(eventData.pointerId))
		{
			_pointers.Add(eventData.pointerId, eventData.position);
			if (_pointers.Count == 2)
			{
				_currentDistance = Vector2.Distance(_pointers.ElementAt(1).Value, _pointers.ElementAt(0).Value);
				_startScale = _image.rectTransform.localScale;
			}
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (_pointers.ContainsKey(eventData.pointerId))
		{
			_pointers[eventData.pointerId] = eventData.position;
		}
		ScaleImage();
		if (_pointers.Count < 2)
		{
			_scrollRect.OnDrag(eventData);
		}
	}

	private void ScaleImage()
	{
		if (_pointers.Count >= 2)
		{
			if (_currentDistance > Vector2.Distance(_pointers.ElementAt(1).Value, _pointers.ElementAt(0).Value))
			{
				// The step depends on frame time, not on how far the fingers moved; at 60 fps each
				// drag event changes the scale by about 0.017.
				_startScale -= Vector2.one * Time.deltaTime;
			}
			else if (_currentDistance < Vector2.Distance(_pointers.ElementAt(1).Value, _pointers.ElementAt(0).Value))
			{
				_startScale += Vector2.one * Time.deltaTime;
			}
			_startScale = new Vector2(Mathf.Clamp(_startScale.x, _minScale, maxScale), Mathf.Clamp(_startScale.y, _minScale, maxScale));
			_image.rectTransform.localScale = _startScale;
			// Storing the current distance makes the next event compare against this one rather
			// than against the pinch start.
			_currentDistance = Vector2.Distance(_pointers.ElementAt(1).Value, _pointers.ElementAt(0).Value);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (_pointers.ContainsKey(eventData.pointerId))
		{
			_pointers.Remove(eventData.pointerId);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		_scrollRect.OnBeginDrag(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		_scrollRect.OnEndDrag(eventData);
	}
}
