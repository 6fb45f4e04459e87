// Replaces the tools library the scripts import: its actions, which change a value over time.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelrivanTools
{
    public abstract class BaseAction
    {
        public event Utils.GenericVoidDelegate OnActionStart;
        public event Utils.GenericVoidDelegate OnActionFinish;

        private bool _started;

        public bool IsFinished { get; private set; }

        /// <summary>
        /// Advances the action by a frame's time; the first call starts it.
        /// </summary>
        public void Run(float inDeltaTime)
        {
            if (IsFinished)
            {
                return;
            }
            if (!_started)
            {
                _started = true;
                OnStart();
                OnActionStart?.Invoke();
            }
            if (Advance(inDeltaTime))
            {
                IsFinished = true;
                OnActionFinish?.Invoke();
            }
        }

        /// <summary>
        /// Makes it as new, so the next Run starts it again.
        /// </summary>
        public virtual void Restart()
        {
            _started = false;
            IsFinished = false;
        }

        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// True once the action is done.
        /// </summary>
        protected abstract bool Advance(float inDeltaTime);
    }

    /// <summary>
    /// A leaf: reads where it starts from when it starts, moves through its curve (straight where it
    /// has none) and ends exactly on its target.
    /// </summary>
    public abstract class TimedAction : BaseAction
    {
        private readonly float _duration;
        private readonly AnimationCurve _curve;
        private float _elapsed;

        protected TimedAction(float inDuration, AnimationCurve inCurve)
        {
            _duration = inDuration;
            _curve = inCurve;
        }

        public override void Restart()
        {
            base.Restart();
            _elapsed = 0f;
        }

        protected override bool Advance(float inDeltaTime)
        {
            _elapsed += inDeltaTime;
            if (_elapsed >= _duration)
            {
                Apply(1f);
                return true;
            }
            float t = _elapsed / _duration;
            Apply(_curve != null ? _curve.Evaluate(t) : t);
            return false;
        }

        protected abstract void Apply(float inProgress);
    }

    public class DelayAction : TimedAction
    {
        public DelayAction(float inDuration) : base(inDuration, null)
        {
        }

        protected override void Apply(float inProgress)
        {
        }
    }

    /// <summary>
    /// Fades an alpha from where it stands when the action starts.
    /// </summary>
    public abstract class AlphaToAction : TimedAction
    {
        private readonly float _alpha;
        private float _startAlpha;

        protected AlphaToAction(float inAlpha, float inDuration) : base(inDuration, null)
        {
            _alpha = inAlpha;
        }

        protected abstract float Alpha { get; set; }

        protected override void OnStart()
        {
            _startAlpha = Alpha;
        }

        protected override void Apply(float inProgress)
        {
            Alpha = Mathf.LerpUnclamped(_startAlpha, _alpha, inProgress);
        }
    }

    public class ImageAlphaToAction : AlphaToAction
    {
        private readonly Image _image;

        public ImageAlphaToAction(Image inImage, float inAlpha, float inDuration) : base(inAlpha, inDuration)
        {
            _image = inImage;
        }

        protected override float Alpha
        {
            get { return _image.color.a; }
            set
            {
                Color color = _image.color;
                color.a = value;
                _image.color = color;
            }
        }
    }

    public class CanvasGroupAlphaToAction : AlphaToAction
    {
        private readonly CanvasGroup _canvasGroup;

        public CanvasGroupAlphaToAction(CanvasGroup inCanvasGroup, float inAlpha, float inDuration) : base(inAlpha, inDuration)
        {
            _canvasGroup = inCanvasGroup;
        }

        protected override float Alpha
        {
            get { return _canvasGroup.alpha; }
            set { _canvasGroup.alpha = value; }
        }
    }

    public class MoveToAnchoredPosAction : TimedAction
    {
        private readonly RectTransform _rectTransform;
        private readonly Vector2 _position;
        private Vector2 _startPosition;

        public MoveToAnchoredPosAction(RectTransform inRectTransform, Vector2 inPosition, float inDuration, AnimationCurve inCurve = null) : base(inDuration, inCurve)
        {
            _rectTransform = inRectTransform;
            _position = inPosition;
        }

        protected override void OnStart()
        {
            _startPosition = _rectTransform.anchoredPosition;
        }

        protected override void Apply(float inProgress)
        {
            _rectTransform.anchoredPosition = Vector2.LerpUnclamped(_startPosition, _position, inProgress);
        }
    }

    public class ScaleToAction : TimedAction
    {
        private readonly Transform _transform;
        private readonly Vector3 _scale;
        private Vector3 _startScale;

        public ScaleToAction(Transform inTransform, Vector3 inScale, float inDuration, AnimationCurve inCurve = null) : base(inDuration, inCurve)
        {
            _transform = inTransform;
            _scale = inScale;
        }

        protected override void OnStart()
        {
            _startScale = _transform.localScale;
        }

        protected override void Apply(float inProgress)
        {
            _transform.localScale = new Vector3(Mathf.LerpUnclamped(_startScale.x, _scale.x, inProgress), Mathf.LerpUnclamped(_startScale.y, _scale.y, inProgress), Mathf.LerpUnclamped(_startScale.z, _scale.z, inProgress));
        }
    }

    /// <summary>
    /// Runs its actions one after another; each starts on the frame after the one before finished.
    /// </summary>
    public class ActionSequence : BaseAction
    {
        private readonly BaseAction[] _actions;
        private int _index;

        public ActionSequence(params BaseAction[] inActions)
        {
            _actions = inActions;
        }

        public override void Restart()
        {
            base.Restart();
            _index = 0;
            foreach (BaseAction action in _actions)
            {
                action.Restart();
            }
        }

        protected override bool Advance(float inDeltaTime)
        {
            if (_index < _actions.Length)
            {
                _actions[_index].Run(inDeltaTime);
                if (_actions[_index].IsFinished)
                {
                    _index++;
                }
            }
            return _index >= _actions.Length;
        }
    }

    /// <summary>
    /// Runs its actions side by side and finishes when all have.
    /// </summary>
    public class ActionParallel : BaseAction
    {
        private readonly BaseAction[] _actions;

        public ActionParallel(params BaseAction[] inActions)
        {
            _actions = inActions;
        }

        public override void Restart()
        {
            base.Restart();
            foreach (BaseAction action in _actions)
            {
                action.Restart();
            }
        }

        protected override bool Advance(float inDeltaTime)
        {
            bool allFinished = true;
            foreach (BaseAction action in _actions)
            {
                action.Run(inDeltaTime);
                allFinished &= action.IsFinished;
            }
            return allFinished;
        }
    }

    /// <summary>
    /// Starts its action once the delay has passed.
    /// </summary>
    public class ActionAfterDelay : BaseAction
    {
        private readonly BaseAction _action;
        private readonly float _delay;
        private float _elapsed;

        public ActionAfterDelay(BaseAction inAction, float inDelay)
        {
            _action = inAction;
            _delay = inDelay;
        }

        public override void Restart()
        {
            base.Restart();
            _elapsed = 0f;
            _action.Restart();
        }

        protected override bool Advance(float inDeltaTime)
        {
            if (_elapsed < _delay)
            {
                _elapsed += inDeltaTime;
                return false;
            }
            _action.Run(inDeltaTime);
            return _action.IsFinished;
        }
    }

    /// <summary>
    /// Starts its action again each time it finishes; never finishes itself.
    /// </summary>
    public class ActionRepeatForever : BaseAction
    {
        private readonly BaseAction _action;

        public ActionRepeatForever(BaseAction inAction)
        {
            _action = inAction;
        }

        protected override bool Advance(float inDeltaTime)
        {
            _action.Run(inDeltaTime);
            if (_action.IsFinished)
            {
                _action.Restart();
            }
            return false;
        }
    }

    /// <summary>
    /// Runs actions side by side, a frame's time each frame, from a GameObject of its own made on
    /// first use; a finished action is let go.
    /// </summary>
    public class ActionHandler : MonoBehaviour
    {
        private static ActionHandler _instance;
        private readonly List<BaseAction> _actions = new List<BaseAction>();

        public static void RunAction(params BaseAction[] inActions)
        {
            if (_instance == null)
            {
                _instance = new GameObject("ActionHandler").AddComponent<ActionHandler>();
            }
            _instance._actions.AddRange(inActions);
        }

        private void Update()
        {
            foreach (BaseAction action in _actions.ToArray())
            {
                action.Run(Time.deltaTime);
                if (action.IsFinished)
                {
                    _actions.Remove(action);
                }
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
