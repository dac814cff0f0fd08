// Stand-in for Unity's AsyncOperation: a coroutine that yields one waits until isDone.
namespace UnityEngine
{
    public abstract class AsyncOperation : YieldInstruction
    {
        public abstract bool isDone { get; }
    }
}
