// Stand-in for the Prime31 plug-ins' base class of their native-event managers: a MonoBehaviour.
using UnityEngine;

namespace Prime31
{
    public class AbstractManager : MonoBehaviour
    {
    }
}
