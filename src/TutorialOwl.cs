using UnityEngine;

public class TutorialOwl : Updater
{
    public event Callback OnOwlPressed;

    private int _layer;

    private BoxCollider _boxCollider;

    private void Start()
    {
        _layer = (1 << LayerMask.NameToLayer("OnlyPlayerCollision")) & ~1;

        _boxCollider = GetComponent<BoxCollider>();
    }

    private void OnEnable()
    {
        UpdateManager.Instance.RegisterUpdater(this, true, false, false);
    }

    private void OnDisable()
    {
        UpdateManager.Instance.UnregisterUpdater(this, true, false, false);
    }

    public override void UpdateMe()
    {
        if (Input.touchCount != 0 && Input.touchCount < 3)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var ray = Camera.main.ScreenPointToRay(Input.touches[i].position);

                RaycastHit hit;

                if (Input.touches[i].phase == TouchPhase.Began)
                {
#if !UNITY_EDITOR
                    if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touches[i].fingerId))
                    {
                        return;
                    }
#endif

                    if (Physics.Raycast(ray, out hit, 20f, _layer))
                    {
                        if (hit.collider.CompareTag("Friend") && (BoxCollider)hit.collider == _boxCollider)
                        {
                            if (OnOwlPressed != null)
                            {
                                OnOwlPressed();
                            }
                        }
                    }
                }
            }
        }
    }
}
