// Stand-in for the Spine runtime's Spine.AnimationState (the animation runtime is not here): the animations playing on
// each track. The skeleton data with the animations' lengths is not here, so every animation lasts one frame: a
// non-looping one reports Complete once on the next update, a looping one on every update.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public event Action<TrackEntry> Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            TrackEntry entry = new TrackEntry(loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        // Mixing out to the setup pose is not modelled: the tracks simply stop.
        public void SetEmptyAnimations(float mixDuration)
        {
            ClearTracks();
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        public void Update(float delta)
        {
            foreach (TrackEntry entry in tracks.ToArray())
            {
                if (entry == null || !tracks.Contains(entry) || (entry.completed && !entry.loop))
                {
                    continue;
                }
                entry.completed = true;
                if (Complete != null)
                {
                    Complete(entry);
                }
            }
        }
    }
}
