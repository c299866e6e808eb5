// Stand-in for Spine and Spine.Unity (skeleton animations): no drawing; every animation lasts one
// second. SkeletonAnimation's Update advances the current TrackEntry by Time.deltaTime * timeScale;
// at its end the entry's Complete and then AnimationState.Complete fire once.
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name) { Name = name; }
        public string Name { get; }
    }

    public class TrackEntry
    {
        internal float time;
        internal bool done;
        internal TrackEntry(string name) { Animation = new Animation(name); }
        public Animation Animation { get; }
        public event AnimationState.TrackEntryDelegate Complete;
        internal void FireComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Complete;
        internal object owner;
        TrackEntry current;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => current = new TrackEntry(animationName);

        internal void Update(float delta)
        {
            var e = current;
            if (e == null || e.done) return;
            e.time += delta;
            if (e.time < 1f) return;
            e.done = true;
            e.FireComplete();
            Complete?.Invoke(e);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1;
        AnimationState own;

        // Made for this component on first use, so a copy made by Instantiate gets its own.
        public AnimationState state
        {
            get
            {
                if (own == null || !ReferenceEquals(own.owner, this)) own = new AnimationState { owner = this };
                return own;
            }
        }
        public AnimationState AnimationState => state;

        void Update() => state.Update(Time.deltaTime * timeScale);
    }
}
