/*
 * Lets Updater components be driven from one MonoBehaviour. Each updater registers for any of the
 * three loops, and the Unity callbacks here call UpdateMe, FixedUpdateMe or LateUpdateMe on each
 * registered one in registration order. Awake sets Instance, so registration needs this object to
 * have awoken, and a later instance replaces the reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpdateManager : MonoBehaviour {
    public static UpdateManager Instance { get; private set; }

    /// <summary>
    /// Cached list sizes, kept equal to each list's Count by register and unregister, and used as
    /// the loop bounds.
    /// </summary>
    private int _updateCount;
    private int _fixedUpdateCount;
    private int _lateUpdateCount;
    private List<Updater> _managedUpdaters = new List<Updater>();
    private List<Updater> _managedLateUpdaters = new List<Updater>();
    private List<Updater> _managedFixedUpdaters = new List<Updater>();

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        for (int i = 0; i < _updateCount; i++)
        {
            _managedUpdaters[i].UpdateMe();
        }
    }

    private void FixedUpdate()
    {
        if(_fixedUpdateCount == 0)
            return;

        for (int i = 0; i < _fixedUpdateCount; i++)
        {
            _managedFixedUpdaters[i].FixedUpdateMe();
        }
    }

    private void LateUpdate()
    {
        if (_lateUpdateCount == 0)
            return;

        for (int i = 0; i < _lateUpdateCount; i++)
        {
            _managedLateUpdaters[i].LateUpdateMe();
        }
    }

    /// <summary>
    /// The flags choose which loops to join, and one updater can join several. Registering twice
    /// with the same flag adds it twice, so it is called twice per frame.
    /// </summary>
    public void RegisterUpdater(Updater updater, bool update = false, bool fixedUpdate = false, bool lateUpdate = false)
    {
        if (update)
        {
            _managedUpdaters.Add(updater);
            _updateCount = _managedUpdaters.Count;
        }
        if (fixedUpdate)
        {
            _managedFixedUpdaters.Add(updater);
            _fixedUpdateCount = _managedFixedUpdaters.Count;
        }
        if (lateUpdate)
        {
            _managedLateUpdaters.Add(updater);
            _lateUpdateCount = _managedLateUpdaters.Count;
        }
    }

    public void UnregisterUpdater(Updater updater, bool update = false, bool fixedUpdate = false, bool lateUpdate = false)
    {
        if (update)
        {
            // List.Remove drops only the first matching entry and does nothing when the updater is
            // absent.
            _managedUpdaters.Remove(updater);
            _updateCount = _managedUpdaters.Count;
        }
        if (fixedUpdate)
        {
            _managedFixedUpdaters.Remove(updater);
            _fixedUpdateCount = _managedFixedUpdaters.Count;
        }
        if (lateUpdate)
        {
            _managedLateUpdaters.Remove(updater);
            _lateUpdateCount = _managedLateUpdaters.Count;
        }
    }
}
