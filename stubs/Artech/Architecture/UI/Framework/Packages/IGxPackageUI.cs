// Stand-in for the host IDE SDK: a package with a user interface: its editors, commands, tool windows and preferences nodes.
using System;
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Controls;

namespace Artech.Architecture.UI.Framework.Packages
{
    public interface IGxPackageUI
    {
        Type GetEditorType(Guid partType);

        IToolWindow CreateToolWindow(Guid toolWindowId);

        IEnumerable<IModelTreeNode> GetPreferencesNodes();
    }
}
