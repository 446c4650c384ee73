// Stand-in for the Spine runtime's Spine.TrackEntry (the animation runtime is not here): one animation playing on a
// track of an AnimationState.
namespace Spine
{
    public class TrackEntry
    {
        internal readonly bool loop;
        internal bool completed;

        internal TrackEntry(bool loop)
        {
            this.loop = loop;
        }
    }
}
