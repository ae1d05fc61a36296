/*
 * Empty Unity MonoBehaviour with no members of its own.
 */
using UnityEngine;

using BBGamelib;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PMono : MonoBehaviour
    {
    }
}
