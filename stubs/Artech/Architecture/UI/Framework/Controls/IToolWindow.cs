// Stand-in for the host IDE SDK: a tool window of the IDE.
using System;

namespace Artech.Architecture.UI.Framework.Controls
{
    public interface IToolWindow
    {
        Guid Id { get; }
    }
}
