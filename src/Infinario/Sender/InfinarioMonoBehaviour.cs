/*
 * Declares an empty MonoBehaviour subclass in the Infinario.Sender namespace.
 */
using UnityEngine;

namespace Infinario.Sender
{
    class InfinarioMonoBehaviour : MonoBehaviour
    {
    }
}
