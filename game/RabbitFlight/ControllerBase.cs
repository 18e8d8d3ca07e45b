/*
 * Gives each derived controller an inspector-set reference to the Rabbit it works with.
 */
using UnityEngine;

namespace RabbitFlight
{
    abstract class ControllerBase : MonoBehaviour
    {
        [SerializeField] protected Rabbit _rabbit;
    }
}
