/*
 * Shows a short text badge such as a count and hides its GameObject whenever the text is null or
 * empty.
 */
using TMPro;
using UnityEngine;
using JALRERA.Utility;

namespace JALRERA.UI
{
    public class Badge : ContentChildren<Badge>
    {
        [SerializeField]
        private TextMeshProUGUI _txtValue;

        [SerializeField]
        private string _value;

        /// <summary>
        /// The setter updates the stored value and the label, then activates or deactivates the
        /// badge to match.
        /// </summary>
        public string Value
        {
            set
            {
                _value = value;
                _txtValue.text = _value;
                gameObject.SetActive(!string.IsNullOrEmpty(_value));
            }
        }

        /// <summary>
        /// Zero or negative values clear the text and hide the badge; positive values are formatted
        /// with Numbers.
        /// </summary>
        public void SetBadgeCount(int value = 0)
        {
            if (value > 0)
            {
                Value =  value.Numbers();
            }
            else
            {
                Value = string.Empty;
            }
        }

        public void SetColor(Color color)
        {
            // Applies the same color to the text fill and its outline.
            _txtValue.color = color;
            _txtValue.outlineColor = color;
        }
    }
}
