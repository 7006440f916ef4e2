// Stand-in for the host IDE SDK: the output windows of the IDE.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Services
{
    public interface IOutputService
    {
        string SelectedOutput { get; }
        void SelectOutput(string outputId);
        void Show();
        void Show(string outputId);
        void Add(OutputError value);
        void Add(BaseMessage value);
        void AddLine(string value);
        /// <summary>Empties the selected window.</summary>
        void Clear();
        void AddText(string value);
        void AddErrorLine(string value);
        void AddErrorLine(Exception exception);
        void AddAll(IEnumerable<BaseMessage> messages, bool showOutput);
        void AddWarningLine(string value);
        void StartSection(string sectionName);
        void EndSection(string sectionName, bool success);
        void AddListener(string outputId, IOutputTarget target);
        void RemoveListener(IOutputTarget target);
    }
}
