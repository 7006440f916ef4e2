/*
 * Builds the child list of a virtual tree node: a general settings node is added first, then one
 * object designer settings node for each generator manager that reports having settings. The
 * context-menu override hands back an empty package and null key and returns false.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UI.Settings;

using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Icons;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
    internal class LanviRaNode : VirtualNode
    {
        protected override void ReloadNodes(List<IModelTreeNode> nodes)
        {
            nodes.Add(new SELDAZOGeneralSettingsNode{});

            // Only generators whose HasSettings returns true are kept, in the order GetGenerators
            // yields them, so a generator without settings adds no child node.
            List<IGeneratorManager> list = Package.GetPackage.GetIGeneratorsManagers().GetGenerators().Where(g => g.HasSettings()).ToList();
            foreach (IGeneratorManager item2 in list)
            {
                nodes.Add(new SELDAZOObjectDesignerSettingsNode(item2));
            }
        }

        public override bool GetContextMenu(out System.Guid package, out string key)
        {
            package = System.Guid.Empty;
            key = null;
            return false;
        }
    }
}
