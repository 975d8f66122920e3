// Stand-in for the Spine runtime (namespace Spine, and SkeletonAnimation in the global namespace).
// There is no art and no renderer: an animation is a name, a length and named events at times,
// which the scene gives each SkeletonAnimation through a SkeletonData, as the Spine asset would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    /// <summary>The lengths and keyframe events of a skeleton's animations.</summary>
    public class SkeletonData : Object
    {
        /// <summary>The length of an animation that the data does not describe.</summary>
        public const float DefaultDuration = 1f;
        private readonly Dictionary<string, (float duration, (string name, float time)[] events)> m_Animations =
            new Dictionary<string, (float, (string, float)[])>();

        public SkeletonData Add(string animation, float duration, params (string name, float time)[] events)
        {
            m_Animations[animation] = (duration, events.OrderBy(e => e.time).ToArray());
            return this;
        }

        internal TrackEntry NewEntry(string animation, bool loop)
        {
            (float duration, (string, float)[] events) description;
            if (!m_Animations.TryGetValue(animation, out description)) description = (DefaultDuration, new (string, float)[0]);
            return new TrackEntry(animation, description.duration, loop, description.events);
        }
    }

    public class Event
    {
        private readonly string m_Name;
        public Event(string name) { m_Name = name; }
        public override string ToString() { return m_Name; }
    }

    /// <summary>One animation playing on a track; ToString gives the animation's name.</summary>
    public class TrackEntry
    {
        private readonly string m_Name;
        internal readonly float m_Duration;
        internal readonly (string name, float time)[] m_Events;
        internal float m_Time, m_LoopStart, m_Delay;
        internal int m_NextEvent, m_Loops;
        internal bool m_Completed, m_Ended;
        internal TrackEntry m_Next;

        internal TrackEntry(string name, float duration, bool loop, (string, float)[] events)
        {
            m_Name = name;
            m_Duration = duration;
            Loop = loop;
            m_Events = events;
        }

        public bool Loop { get; }
        public override string ToString() { return m_Name; }
    }

    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; }
    }

    public class Skeleton
    {
        /// <summary>The skin chosen last.</summary>
        public Skin Skin { get; private set; }
        /// <summary>The skin the slots show: the chosen one once the slots are set to the setup pose.</summary>
        public Skin SlotsSkin { get; private set; }

        public void SetSkin(string skinName) { Skin = new Skin(skinName); }
        public void SetSlotsToSetupPose() { SlotsSkin = Skin; }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        /// <summary>An entry ends when it is replaced, or when it finishes unlooped with nothing queued;
        /// GetCurrent still returns it while End runs.</summary>
        public event StartEndDelegate End;
        public event EventDelegate Event;
        /// <summary>Each time an entry reaches the end of its animation.</summary>
        public event CompleteDelegate Complete;
        public float TimeScale { get; set; } = 1f;

        private readonly SkeletonData m_Data;
        private readonly SortedDictionary<int, TrackEntry> m_Tracks = new SortedDictionary<int, TrackEntry>();

        public AnimationState(SkeletonData data) { m_Data = data ?? new SkeletonData(); }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            return m_Tracks.TryGetValue(trackIndex, out entry) ? entry : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry old = GetCurrent(trackIndex);
            if (old != null) Finish(trackIndex, old);
            TrackEntry entry = m_Data.NewEntry(animationName, loop);
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>Queues an animation after the last one of the track; a delay of 0 or less starts it
        /// when the one before has played its length (plus the delay).</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animationName, loop);
            while (last.m_Next != null) last = last.m_Next;
            TrackEntry entry = m_Data.NewEntry(animationName, loop);
            entry.m_Delay = delay <= 0 ? delay + last.m_Duration : delay;
            last.m_Next = entry;
            return entry;
        }

        internal void ClearTrack(int trackIndex)
        {
            TrackEntry old = GetCurrent(trackIndex);
            if (old == null) return;
            Finish(trackIndex, old);
            if (GetCurrent(trackIndex) == old) m_Tracks.Remove(trackIndex);
        }

        public void Update(float delta)
        {
            foreach (int track in m_Tracks.Keys.ToList())
            {
                TrackEntry entry = GetCurrent(track);
                if (entry != null) Advance(track, entry, delta * TimeScale);
            }
        }

        private void Advance(int track, TrackEntry entry, float delta)
        {
            entry.m_Time += delta;
            while (true)
            {
                float local = entry.m_Time - entry.m_LoopStart;
                while (entry.m_NextEvent < entry.m_Events.Length && entry.m_Events[entry.m_NextEvent].time <= local)
                {
                    Event?.Invoke(this, track, new Event(entry.m_Events[entry.m_NextEvent++].name));
                    if (GetCurrent(track) != entry) return;
                }
                if (local < entry.m_Duration || entry.m_Completed) break;
                entry.m_Completed = !entry.Loop;
                Complete?.Invoke(this, track, ++entry.m_Loops);
                if (GetCurrent(track) != entry) return;
                if (!entry.Loop || entry.m_Duration <= 0) break;
                entry.m_LoopStart += entry.m_Duration;
                entry.m_NextEvent = 0;
            }
            TrackEntry next = entry.m_Next;
            if (next != null && entry.m_Time >= next.m_Delay)
            {
                Finish(track, entry);
                if (GetCurrent(track) != entry) return;
                m_Tracks[track] = next;
                Advance(track, next, entry.m_Time - next.m_Delay);
            }
            else if (next == null && entry.m_Completed) ClearTrack(track);
        }

        private void Finish(int track, TrackEntry entry)
        {
            if (entry.m_Ended) return;
            entry.m_Ended = true;
            End?.Invoke(this, track);
        }
    }
}

/// <summary>A Spine skeleton on a GameObject; its Update advances its animation state.</summary>
public class SkeletonAnimation : MonoBehaviour
{
    public Spine.SkeletonData skeletonData;
    /// <summary>Whether an animation set through AnimationName loops.</summary>
    public bool loop;
    [SerializeField] private string m_AnimationName;
    private Spine.AnimationState m_State;
    private Spine.Skeleton m_Skeleton;

    public Spine.AnimationState state
    {
        get
        {
            if (m_State == null)
            {
                m_State = new Spine.AnimationState(skeletonData);
                if (!string.IsNullOrEmpty(m_AnimationName)) m_State.SetAnimation(0, m_AnimationName, loop);
            }
            return m_State;
        }
    }

    public Spine.Skeleton skeleton { get { return m_Skeleton ?? (m_Skeleton = new Spine.Skeleton()); } }

    /// <summary>The animation on track 0; setting another name plays it there.</summary>
    public string AnimationName
    {
        get
        {
            Spine.TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.ToString();
        }
        set
        {
            if (value == AnimationName) return;
            m_AnimationName = value;
            if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
            else state.SetAnimation(0, value, loop);
        }
    }

    void Update()
    {
        state.Update(Time.deltaTime);
    }
}
