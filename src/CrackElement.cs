using UnityEngine;

/// <summary>
/// Breakable element. PlayerBehaviour counts a hit when the cat enters faster than maxCrackForce;
/// maxHitCount hits break it, which switches the object off.
/// </summary>
public class CrackElement : MonoBehaviour
{
    public float maxCrackForce = 5f;
    public int maxHitCount = 3;

    private int _hitCount;

    public int HitCount
    {
        get { return _hitCount; }
        set
        {
            _hitCount = value;
            if (_hitCount >= maxHitCount)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
