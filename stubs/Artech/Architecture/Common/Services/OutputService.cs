// Stand-in for the host IDE SDK: the output windows, held in memory: each window keeps its lines and passes them to its listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Services
{
    public class OutputService : IOutputService
    {
        public const string DefaultOutputId = "General";

        private readonly Dictionary<string, List<string>> m_windows = new Dictionary<string, List<string>>();
        private readonly List<KeyValuePair<string, IOutputTarget>> m_listeners = new List<KeyValuePair<string, IOutputTarget>>();

        public string SelectedOutput { get; private set; } = DefaultOutputId;

        /// <summary>Raised for every line written, with the window it went to.</summary>
        public event Action<string, string> LineWritten;

        public IList<string> GetLines(string outputId) => m_windows.TryGetValue(outputId, out List<string> l) ? l : new List<string>();

        public void SelectOutput(string outputId) => SelectedOutput = outputId ?? DefaultOutputId;

        public void Show() { }

        public void Show(string outputId) => SelectOutput(outputId);

        private IEnumerable<IOutputTarget> Listeners => m_listeners.Where(l => l.Key == SelectedOutput).Select(l => l.Value).ToList();

        private void Write(string line)
        {
            if (!m_windows.TryGetValue(SelectedOutput, out List<string> lines))
                m_windows[SelectedOutput] = lines = new List<string>();
            lines.Add(line);
            LineWritten?.Invoke(SelectedOutput, line);
        }

        public void Add(OutputError value)
        {
            Write((value.Level == MessageLevel.Error ? "error: " : value.Level == MessageLevel.Warning ? "warning: " : string.Empty) + value.Text);
            foreach (IOutputTarget t in Listeners)
                t.Add(value);
        }

        public void Add(BaseMessage value) => Add(value as OutputError ?? new OutputError(value.Text, value.Level));

        public void AddLine(string value)
        {
            Write(value);
            foreach (IOutputTarget t in Listeners)
                t.AddLine(value);
        }

        public void Clear()
        {
            if (m_windows.TryGetValue(SelectedOutput, out List<string> lines))
                lines.Clear();
        }

        public void AddText(string value)
        {
            Write(value);
            foreach (IOutputTarget t in Listeners)
                t.AddText(value);
        }

        public void AddErrorLine(string value)
        {
            Write("error: " + value);
            foreach (IOutputTarget t in Listeners)
                t.AddErrorLine(value);
        }

        public void AddErrorLine(Exception exception) => AddErrorLine(exception?.Message);

        public void AddAll(IEnumerable<BaseMessage> messages, bool showOutput)
        {
            foreach (BaseMessage m in messages)
                Add(m);
            if (showOutput)
                Show();
        }

        public void AddWarningLine(string value)
        {
            Write("warning: " + value);
            foreach (IOutputTarget t in Listeners)
                t.AddWarningLine(value);
        }

        public void StartSection(string sectionName)
        {
            Write("========== " + sectionName + " started ==========");
            foreach (IOutputTarget t in Listeners)
                t.StartSection(sectionName);
        }

        public void EndSection(string sectionName, bool success)
        {
            Write("========== " + sectionName + (success ? " succeeded" : " failed") + " ==========");
            foreach (IOutputTarget t in Listeners)
                t.EndSection(sectionName, success);
        }

        public void AddListener(string outputId, IOutputTarget target) => m_listeners.Add(new KeyValuePair<string, IOutputTarget>(outputId, target));

        public void RemoveListener(IOutputTarget target) => m_listeners.RemoveAll(l => l.Value == target);
    }
}
