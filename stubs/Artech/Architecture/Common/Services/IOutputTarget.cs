// Stand-in for the host IDE SDK: a listener of an output window.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Services
{
    public interface IOutputTarget
    {
        void Add(OutputError value);
        void AddAll(IOutputMessages output, bool textOnly);
        void AddErrorLine(string value);
        void AddLine(string value);
        void AddText(string value);
        void AddWarningLine(string value);
        void Clear();
        void EndSection(string sectionName, bool success);
        void EndSection(string sectionId, string sectionName, bool success);
        void Show();
        void StartSection(string sectionName);
        void StartSection(string sectionName, bool reuseSection);
        void StartSection(string sectionId, string sectionName);
        void StartSection(string sectionId, string sectionName, bool reuseSection);
    }
}
