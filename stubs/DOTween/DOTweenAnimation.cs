// Stand-in for DOTween Pro's DOTweenAnimation (the library is not available here): a component whose
// serialized settings (set in the inspector in Unity, by the scene code here) make one tween in Awake.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade }

    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public Component target;
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isRelative;
        public bool isFrom;
        public bool autoPlay = true;
        public bool autoKill = true;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Color endValueColor = new Color(1f, 1f, 1f, 1f);

        [NonSerialized]
        public Tween tween;

        void Awake()
        {
            CreateTween();
        }

        void OnDestroy()
        {
            tween?.Kill();
        }

        void CreateTween()
        {
            var tr = target != null ? target.transform : transform;
            // Color and Fade drive only a UI Graphic, taken from the target or else from this
            // object. DOTween Pro's DOTweenAnimation also fades and colours renderers, sprites and
            // CanvasGroups.
            var g = target as Graphic;
            if (g == null)
            {
                g = GetComponent<Graphic>();
            }
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    tween = Tweener.V3(tr, () => tr.position, v => tr.position = v, endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalMove:
                    tween = Tweener.V3(tr, () => tr.localPosition, v => tr.localPosition = v, endValueV3, duration);
                    break;
                case DOTweenAnimationType.Rotate:
                    tween = Tweener.Rotation(tr, () => tr.rotation, q => tr.rotation = q, endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalRotate:
                    tween = tr.DOLocalRotate(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Scale:
                    tween = tr.DOScale(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Fade:
                    tween = DOTween.To(() => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), endValueFloat, duration);
                    tween.target = g;
                    break;
                case DOTweenAnimationType.Color:
                    tween = new Tweener(g, duration, t =>
                    {
                        Color s = g.color, e = endValueColor;
                        return p => g.color = new Color(s.r + (e.r - s.r) * p, s.g + (e.g - s.g) * p, s.b + (e.b - s.b) * p, s.a + (e.a - s.a) * p);
                    });
                    break;
                default:
                    return;
            }
            tween.delay = tween.wait = delay;
            tween.SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill).relative = isRelative;
            if (isFrom)
            {
                tween.From();
            }
            tween.playing = autoPlay;
        }

        public void DOPlay()
        {
            tween?.Play();
        }

        public void DOPause()
        {
            tween?.Pause();
        }

        public void DORewind()
        {
            tween?.Rewind();
        }

        // fromHere makes a new tween from the target's current values before restarting.
        public void DORestart(bool fromHere = false)
        {
            if (fromHere && tween != null)
            {
                tween.Kill();
                CreateTween();
            }
            tween?.Restart();
        }
    }
}
