// Replacement for DOTween (DG.Tweening), written from the game's calls: the shortcut tweens on engine objects.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            return new TweenerCore<T>(target, get, set, end, duration, lerp);
        }

        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, Lerp.F);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, v => target.color = v, endValue, duration, Color.LerpUnclamped);
        }

        /// Types endValue out over the duration, over the text there was at the start.
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            // Rich-text tags count as plain characters here, so a tag can show cut in half partway
            // through; DOTween's DOText keeps tags whole by default.
            return Make(target, () => target.text ?? "", v => target.text = v, endValue ?? "", duration, Lerp.Text);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Make(target, () => target.volume, v => target.volume = v, endValue, duration, Lerp.F);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, Lerp.F);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition,
                v => target.anchoredPosition = new Vector2(Snap(v.x, snapping), Snap(v.y, snapping)), endValue, duration, Lerp.V2);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition.x,
                v => { var p = target.anchoredPosition; p.x = Snap(v, snapping); target.anchoredPosition = p; }, endValue, duration, Lerp.F);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition.y,
                v => { var p = target.anchoredPosition; p.y = Snap(v, snapping); target.anchoredPosition = p; }, endValue, duration, Lerp.F);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition.y,
                v => { var p = target.localPosition; p.y = Snap(v, snapping); target.localPosition = p; }, endValue, duration, Lerp.F);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition.z,
                v => { var p = target.localPosition; p.z = Snap(v, snapping); target.localPosition = p; }, endValue, duration, Lerp.F);
        }

        /// <summary>
        /// These shortcuts return nothing in this stub; in DOTween, DOKill, DOPlay and DOPause give
        /// the number of tweens they affected.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false) { DOTween.Kill(target, complete); }
        public static void DOKill(this Material target, bool complete = false) { DOTween.Kill(target, complete); }
        public static void DOPlay(this Component target) { DOTween.Each(target, t => t.Play()); }
        public static void DOPause(this Component target) { DOTween.Each(target, t => t.Pause()); }
    }
}
