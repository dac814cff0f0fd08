/*
 * An empty Unity component with no fields or behaviour.
 */
using UnityEngine;

namespace PRIBEVIA
{
    public class AlphabetLetterUIEntry : MonoBehaviour
    {
    }
}
