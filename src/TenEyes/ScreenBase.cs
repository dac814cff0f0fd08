using UnityEngine;

namespace TenEyes
{
    /// <summary>
    /// A screen that the ScreenHandler shows and hides; OnGetVisible runs after it is activated,
    /// OnGetInvisible before it is deactivated.
    /// </summary>
    public class ScreenBase : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        public virtual void OnGetVisible()
        {
        }

        public virtual void OnGetInvisible()
        {
        }
    }
}
