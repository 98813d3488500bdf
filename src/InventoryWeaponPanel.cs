/*
 * Declares an empty MonoBehaviour component with no state or behaviour of its own.
 */
using UnityEngine;

namespace AlvoRo
{
    public class InventoryWeaponPanel : MonoBehaviour
    {
    }
}
