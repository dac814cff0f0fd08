// Stand-in for Unity's WaitForEndOfFrame: here it resumes the coroutine in the next frame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
