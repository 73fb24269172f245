// Stand-in for DOTween (DG.Tweening), the tweening library the scripts use. Only the one member they
// call: RectTransform.DOAnchorPosY, moved along on the engine stand-in's frame loop.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Moves anchoredPosition.y to endValue at an even pace over duration seconds.
        /// </summary>
        public static void DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            AnchorPosYTween tween = target.gameObject.AddComponent<AnchorPosYTween>();
            tween.target = target;
            tween.startValue = target.anchoredPosition.y;
            tween.endValue = endValue;
            tween.duration = duration;
        }
    }

    internal class AnchorPosYTween : MonoBehaviour
    {
        internal RectTransform target;
        internal float startValue;
        internal float endValue;
        internal float duration;

        private void Update()
        {
            Vector2 position = target.anchoredPosition;
            float step = Mathf.Abs(endValue - startValue) * Time.deltaTime / duration;
            position.y = Mathf.MoveTowards(position.y, endValue, step);
            target.anchoredPosition = position;
            if (position.y == endValue)
            {
                Destroy(this);
            }
        }
    }
}
