// Stand-in for Spine's Spine.Unity.SkeletonAnimation (the animation runtime is not here): a world-space skeleton whose
// Update advances its AnimationState on the engine's virtual clock, scaled by timeScale.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1f;

        [NonSerialized] AnimationState _state;
        [NonSerialized] Skeleton _skeleton;

        public AnimationState state
        {
            get { return _state ?? (_state = new AnimationState()); }
        }

        public Skeleton skeleton
        {
            get { return _skeleton ?? (_skeleton = new Skeleton()); }
        }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
