// Stand-in for the Spine runtime's Spine.Skeleton (the animation runtime is not here): bones and slots are not
// modelled, so resetting the pose has nothing to change.
namespace Spine
{
    public class Skeleton
    {
        public void SetToSetupPose()
        {
        }
    }
}
