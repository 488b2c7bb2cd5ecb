// Stand-in for Unity's TextMeshPro package (text, dropdown): written for this project, not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_TextInfo { public int characterCount; }

    public abstract partial class TMP_Text : Graphic
    {
        [SerializeField] string content = "";
        public string text { get => content; set => content = value ?? ""; }
        [field: SerializeField] public bool richText { get; set; } = true;
        [field: SerializeField] public int maxVisibleCharacters { get; set; } = 99999;
        [field: SerializeField] public bool enableVertexGradient { get; set; }
        // The characters laid out: rich-text tags are markup, not characters, while richText is on.
        public TMP_TextInfo textInfo => new() { characterCount = GetParsedText().Length };
        /// <summary>
        /// Removes every &lt;...&gt; span, even ones TextMeshPro would not take as tags and would
        /// show as text.
        /// </summary>
        public string GetParsedText() => richText ? Regex.Replace(content, "<[^<>]+>", "") : content;
        /// <summary>
        /// Empty here; TextMeshPro rebuilds the mesh and its text info.
        /// </summary>
        public void ForceMeshUpdate() { }

        // {N} is the N-th number; {N:D} shows it with D decimals.
        public void SetText(string format, params float[] args) =>
            text = Regex.Replace(format, @"\{(\d)(?::(\d+))?\}", m =>
            {
                float v = args[m.Groups[1].Value[0] - '0'];
                return m.Groups[2].Success ? v.ToString("F" + m.Groups[2].Value, CultureInfo.InvariantCulture) : v.ToString(CultureInfo.InvariantCulture);
            });
    }

    public partial class TextMeshProUGUI : TMP_Text { }

    public partial class TMP_Dropdown : Selectable
    {
        [Serializable] public partial class OptionData { public string text; public OptionData(string text) { this.text = text; } }
        [Serializable] public partial class DropdownEvent : UnityEvent<int> { }
        [SerializeField] int current;
        [field: SerializeField] public List<OptionData> options { get; set; } = new();
        [field: SerializeField] public DropdownEvent onValueChanged { get; set; } = new();
        public int value { get => current; set => Set(value, true); }
        public void SetValueWithoutNotify(int v) => Set(v, false);
        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<string> labels) { foreach (var s in labels) options.Add(new OptionData(s)); }
        void Set(int v, bool notify)
        {
            v = Math.Max(0, Math.Min(v, options.Count - 1));
            if (v == current) return;
            current = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }
}
