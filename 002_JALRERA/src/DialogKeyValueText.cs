/*
 * A row widget that shows one key and its value in two text fields, filled through Set.
 */
using UnityEngine;

public class DialogKeyValueText : JALRERA.UI.ContentChildren<DialogKeyValueText>
{
    [SerializeField]
    TMPro.TextMeshProUGUI _txtKey;
    [SerializeField]
    TMPro.TextMeshProUGUI _txtValue;

    public void Set(string key, string value)
    {
        _txtKey.text = key;
        _txtValue.text = value;
    }
}
