/*
 * Keeps one current view among several GameObjects and records the one shown before it. On enable
 * it hides the current view and then shows defaultView from a coroutine. A faded show activates
 * the target, plays its "FadeIn" state and keeps IsViewChanging true until the clip length plus
 * 0.1 s has passed. While that flag is set, further ShowView calls are dropped. Only the instant
 * path deactivates the previous view, and only when hidePrevious is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseViewManager : MonoBehaviour
{
    public GameObject defaultView;
    public GameObject previousView { get; private set; }
    public GameObject currentView { get; set; }
    /// <summary>
    /// True only during a fade-in. ShowView returns early while it is set.
    /// </summary>
    public bool IsViewChanging { get; private set; }

	public virtual void OnEnable()
    {
        previousView = null;
        currentView = null;
        DisableViews();
        // Even a zero-second wait yields, so defaultView is shown after OnEnable returns.
        StartCoroutine(Wait(0));
    }

    IEnumerator Wait(float sec)
    {
        yield return new WaitForSeconds(sec);
        ShowView(defaultView);
    }

    protected void OnDisable()
    {
        DisableViews();
        previousView = null;
        currentView = null;
    }

    protected virtual void DisableViews()
    {
        HideView(currentView);
    }

    public void ShowView(GameObject viewObject)
    {
        ShowView(viewObject, true);
    }

    public void ShowView(GameObject viewObject, bool fadeView)
    {
        ShowView(viewObject, fadeView, true);
    }

    public void ShowView(GameObject viewObject, bool fadeView, bool hidePrevious)
    {
        if (IsViewChanging)
        {
            return;
        }
        // A null target or the view already current changes nothing, including previousView.
        if (viewObject == null || viewObject == currentView)
        {
            return;
        }

        if (fadeView)
        {
            IsViewChanging = true;
            _ShowGameObject(viewObject);
        }
        else
        {
            IsViewChanging = false;
            viewObject.SetActive(true);
            _OnShowViewFinished(viewObject);
            if (currentView != null && hidePrevious)
            {
                _OnHideViewFinished(currentView);
            }
        }
        
        // Both branches update the history, so previousView is the view that was current before
        // this call.
        previousView = currentView;
        currentView = viewObject;
    }

    void _OnHideViewFinished(Animator anim)
    {
        _OnHideViewFinished(anim.gameObject);
    }

    void _OnHideViewFinished(GameObject viewObject)
    {
        viewObject.SetActive(false);
    }

    void _HideGameObject(GameObject obj)
    {
        // Inactive objects are skipped, so no fade-out coroutine is started for them.
        if (!obj.activeInHierarchy)
        {
            return;
        }
        // HideAndShowObject reads the Animator, so an object without one is hidden at once.
        Animator anim = obj.GetComponent<Animator>();

        if (anim != null)
        {
            anim.Play("FadeOut");
            StartCoroutine(HideAndShowObject(anim, false));
        }
        else
        {
            _OnHideViewFinished(obj);
        }
    }

    IEnumerator HideAndShowObject(Animator anim, bool show)
    {
        // The wait uses the current state on layer 0 plus a margin, e.g. a 0.5 s clip waits 0.6 s.
        yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + 0.1f);
        if (show)
        {
            _OnShowViewFinished(anim);
        }
        else
        {
            _OnHideViewFinished(anim);
        }
    }

    public void HideObject(GameObject obj)
    {
        _HideGameObject(obj);
    }


    public void ShowObject(GameObject obj)
    {
        _ShowGameObject(obj);
    }

    void _OnShowViewFinished(Animator anim)
    {
        _OnShowViewFinished(anim.gameObject);
    }

    /// <summary>
    /// Only clears the flag and leaves the view itself untouched.
    /// </summary>
    void _OnShowViewFinished(GameObject viewObject)
    {
        IsViewChanging = false;
    }

    void _ShowGameObject(GameObject obj)
    {
        obj.SetActive(true);

        Animator anim = obj.GetComponent<Animator>();

        if (anim != null)
        {
            anim.Play("FadeIn");
            StartCoroutine(HideAndShowObject(anim, true));
        }
        else
        {
            _OnShowViewFinished(obj);
        }
    }

    /// <summary>
    /// Deactivates at once with no animation. DisableViews uses it on both enable and disable.
    /// </summary>
    protected void HideView(GameObject viewObject)
    {
        if (viewObject != null)
        {
            viewObject.SetActive(false);
        }
    }

    protected virtual void OnViewChanged()
    {

    }
}
