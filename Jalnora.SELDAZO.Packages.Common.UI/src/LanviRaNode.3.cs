/*
 * Fills the model tree with one general settings node, followed by one settings node for each
 * generator that reports having settings, and offers no context menu of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UI.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.UI.Framework.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	internal class LanviRaNode : VirtualNode
	{
		protected override void ReloadNodes(List<IModelTreeNode> nodes)
        {
			nodes.Add(new K2BGeneralSettingsNode());
            // Generators without settings are skipped, and the rest keep the order in which
            // GetGenerators returns them.
            foreach (IGeneratorManager g in Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetIGeneratorsManagers().GetGenerators().Where(g => g.HasSettings()).ToList())
            {
                nodes.Add(new K2BObjectDesignerSettingsNode(g));
            }
        }

        public override bool GetContextMenu(out Guid package, out string key)
		{
			package = Guid.Empty;
			key = null;
			return false;
		}
    }
}
