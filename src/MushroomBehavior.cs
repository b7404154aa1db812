using System.Collections;
using UnityEngine;

/// <summary>
/// Mushroom eaten by the Blob: raises OnMushroomEffect(true), hides itself, and raises
/// OnMushroomEffect(false) after effectDuration seconds of game time.
/// </summary>
public class MushroomBehavior : MonoBehaviour
{
    public static event Callback<bool> OnMushroomEffect;

    public float effectDuration = 10f;

    private bool _eaten;

    private void OnTriggerEnter(Collider other)
    {
        if (!_eaten && other.CompareTag("Blob"))
        {
            _eaten = true;
            // The object stays active so the timer coroutine keeps running; only its collider and
            // children (the visuals) are switched off.
            GetComponent<Collider>().enabled = false;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            if (OnMushroomEffect != null) OnMushroomEffect(true);
            StartCoroutine(EffectTimer());
        }
    }

    private IEnumerator EffectTimer()
    {
        yield return new WaitForSeconds(effectDuration);
        if (OnMushroomEffect != null) OnMushroomEffect(false);
        Destroy(gameObject);
    }
}
