// Stand-in for Spine's Spine.Unity.SkeletonGraphic (the animation runtime is not here): a UI skeleton (a Graphic, so
// it has a color) whose Update advances its AnimationState on the engine's virtual clock.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
        [NonSerialized] AnimationState _state;
        [NonSerialized] Skeleton _skeleton;

        public AnimationState AnimationState
        {
            get { return _state ?? (_state = new AnimationState()); }
        }

        public Skeleton Skeleton
        {
            get { return _skeleton ?? (_skeleton = new Skeleton()); }
        }

        void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }
}
