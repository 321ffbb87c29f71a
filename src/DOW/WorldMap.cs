/*
 * An empty component with no fields or behaviour.
 */
using UnityEngine;

namespace DOW
{
    public class WorldMap : MonoBehaviour
    {
    }
}
