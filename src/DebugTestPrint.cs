/*
 * An empty Unity component that adds nothing beyond its no-argument constructor.
 */
using UnityEngine;

namespace PRIBEVIA
{
    public class DebugTestPrint : MonoBehaviour
    {
        public DebugTestPrint()
        {
        }
    }
}
