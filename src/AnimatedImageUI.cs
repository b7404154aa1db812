/*
 * Tweens the first half of its images to one color and the rest to another, using DOTween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedImageUI : MonoBehaviour
{
    public Image[] images;

    public void ChangeColor(Color firstColor, Color secondColor, float duration)
    {
        for (int i = 0; i < this.images.Length; i++)
        {
            // Integer division sets the split: with 5 images, 5/2 = 2, so indices 0–1 take
            // firstColor and 2–4 take secondColor.
            if (i < this.images.Length / 2)
            {
                this.images[i].DOColor(firstColor, duration);
            }
            else
            {
                this.images[i].DOColor(secondColor, duration);
            }
        }
    }
}
