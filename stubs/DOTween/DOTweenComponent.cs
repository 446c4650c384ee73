// Stand-in for DOTween's DG.Tweening.Core.DOTweenComponent (the tween library is not here): the hidden object's
// behaviour whose Update advances every live tween by the frame's Time.deltaTime.
using UnityEngine;

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
