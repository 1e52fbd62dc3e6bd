// Stand-in for Unity's UI package: the legacy Dropdown, a list of options and the chosen one.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public string text { get => m_Text; set => m_Text = value; }
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public int value { get => m_Value; set => m_Value = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1); }
    }
}
