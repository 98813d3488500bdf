/*
 * On Awake, writes the names of the serialized key codes, taken from KeyCodeExtension.GetName,
 * joined by " / " into the text field.
 */
using System.Linq;
using TMPro;
using UnityEngine;

namespace AlvoRo
{
    public class KeyPanel : MonoBehaviour
    {
        [SerializeField] 
        private KeyCode[] _keyCodes;
        [SerializeField]
        private TextMeshProUGUI _output;

        private void Awake()
        {
            _output.text = string.Join(" / ", _keyCodes.Select(KeyCodeExtension.GetName).ToArray());
        }
    }
}
