// Stand-in for UnityEngine.UI.InputField: text kept within the character limit and content type, onValueChanged fired.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] int m_CharacterLimit;

        public ContentType contentType { get; set; }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                var v = Validate(value ?? "");
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // The characters that the content type accepts (a leading '-' for numbers, one '.' for decimals).
        string Validate(string s)
        {
            switch (contentType)
            {
                case ContentType.IntegerNumber:
                case ContentType.Pin:
                    return new string(s.Where((c, i) => char.IsDigit(c) || (c == '-' && i == 0 && contentType == ContentType.IntegerNumber)).ToArray());
                case ContentType.DecimalNumber:
                    int dots = 0;
                    return new string(s.Where((c, i) => char.IsDigit(c) || (c == '-' && i == 0) || (c == '.' && dots++ == 0)).ToArray());
                case ContentType.Alphanumeric:
                    return new string(s.Where(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')).ToArray());
                // Name and EmailAddress text is taken as given here; Unity filters it and
                // capitalizes names.
                default:
                    return s;
            }
        }
    }
}
