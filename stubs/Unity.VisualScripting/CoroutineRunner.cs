// Stand-in for the visual scripting package's CoroutineRunner: a bare MonoBehaviour that hosts
// coroutines for classes that are not MonoBehaviours themselves.
using UnityEngine;

namespace Unity.VisualScripting
{
    public class CoroutineRunner : MonoBehaviour
    {
    }
}
