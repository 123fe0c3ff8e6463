/*
 * Empty MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
public class GuildHomeEditor : MonoBehaviour
{
}
}
