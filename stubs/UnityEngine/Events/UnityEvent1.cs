// Stand-in for Unity's UnityEvent with one argument.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners())
            {
                call(arg0);
            }
        }
    }
}
