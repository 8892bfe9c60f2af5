// Stand-in for DOTween (DG.Tweening): the DOTweenAnimation component, which here jumps to its end state at once.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        public int loops = 1;
        public bool autoPlay = true;
        public bool isPlaying { get; private set; }

        public void DOPlay() { isPlaying = false; }
        public void DORestart(bool fromHere = false) { isPlaying = false; }
        public void DOPause() { isPlaying = false; }
    }
}
