// Stand-in for Unity's AsyncOperation: a coroutine that yields one waits until isDone.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }

        public virtual float progress => isDone ? 1f : 0f;
    }
}
