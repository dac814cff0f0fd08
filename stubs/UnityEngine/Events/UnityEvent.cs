// Stand-in for Unity's UnityEvent without arguments.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (UnityAction call in Listeners())
            {
                call();
            }
        }
    }
}
