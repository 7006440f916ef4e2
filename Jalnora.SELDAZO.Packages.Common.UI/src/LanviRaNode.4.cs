/*
 * Builds a settings tree node whose children are one general settings node followed by one node
 * for each generator that reports having settings. The node offers no context menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UI.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	class LanviRaNode : VirtualNode
	{
		/// <summary>
		/// Children keep the order in which they are added: the general settings node first, then
		/// the generators in the order the generator list returns them.
		/// </summary>
		protected override void ReloadNodes(List<IModelTreeNode> nodes)
		{
			nodes.Add(new SELDAZOGeneralSettingsNode());
			foreach (var generatorManager in Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetIGeneratorsManagers().GetGenerators().Where(g => g.HasSettings()))
			{
				nodes.Add(new SELDAZOObjectDesignerSettingsNode(generatorManager));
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
