/*
 * Base class with empty hooks; a subclass overrides the hooks for the loops it registered with
 * UpdateManager.
 */
using UnityEngine;

public class Updater : MonoBehaviour {

    public virtual void UpdateMe()
    {
        
    }

    public virtual void FixedUpdateMe()
    {
        
    }

    public virtual void LateUpdateMe()
    {
        
    }
}
