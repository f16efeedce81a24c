// Stand-in for the Standard Assets motion blur effect (a renderer effect: plain).
namespace UnityStandardAssets.ImageEffects
{
	public class MotionBlur : UnityEngine.MonoBehaviour { }
}
