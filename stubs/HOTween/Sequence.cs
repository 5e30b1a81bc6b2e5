// Stand-in for HOTween v1's Sequence: appended tweens leave the running list and play one after another
// once Play is called; each loop puts the start values back and plays them again.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Holoville.HOTween
{
    public class Sequence : TweenComponent
    {
        private readonly List<TweenComponent> _items = new List<TweenComponent>();
        private readonly int _loops;
        private int _index;
        private int _loopsDone;

        public Sequence() : this(new SequenceParms()) { }

        public Sequence(SequenceParms parms)
        {
            Id = parms.IdValue;
            _loops = parms.LoopsValue;
            OnCompleteCallback = parms.OnCompleteValue;
            IsPaused = true;
            HOTween.Add(this);
        }

        internal IEnumerable<TweenComponent> Items { get { return _items; } }

        internal override float Duration
        {
            get
            {
                float once = _items.Sum(t => t.Duration);
                return _loops < 0 && once > 0f ? float.PositiveInfinity : once * Math.Max(_loops, 1);
            }
        }

        // Returns the sequence's length with the new tween.
        public float Append(IHOTweenComponent twMember)
        {
            var tween = (TweenComponent)twMember;
            HOTween.Remove(tween);
            tween.Parent = this;
            _items.Add(tween);
            return Duration;
        }

        internal void Remove(TweenComponent tween)
        {
            if (_items.IndexOf(tween) < _index) _index--;
            _items.Remove(tween);
            if (_items.Count == 0) Kill();
        }

        internal override bool Advance(float dt, out float rest)
        {
            rest = 0f;
            // At most one new loop per step, so loops of no length cannot spin.
            for (bool restarted = false; ; restarted = true)
            {
                while (_index < _items.Count)
                {
                    if (!_items[_index].Advance(dt, out dt))
                    {
                        return false;
                    }
                    _index++;
                }
                _loopsDone++;
                if (_items.Count == 0 || (_loops >= 0 && _loopsDone >= Math.Max(_loops, 1)))
                {
                    rest = dt;
                    Call(OnCompleteCallback);
                    return true;
                }
                RestartItems();
                if (restarted || dt <= 0f)
                {
                    return false;
                }
            }
        }

        internal override void Restart() { RestartItems(); _loopsDone = 0; }

        private void RestartItems()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                _items[i].Restart();
            }
            _index = 0;
        }
    }
}
