/*
 * Fills a settings tree node with its children. The general settings node always comes first.
 * After it comes one object-designer settings node for each generator whose HasSettings returns
 * true, in the order GetGenerators yields them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	internal class LanviRaNode:VirtualNode
	{
		protected override void ReloadNodes(List<IModelTreeNode> nodes)
		{
			nodes.Add(new SELDAZOGeneralSettingsNode());

			foreach(var g in Package.GetPackage.GetIGeneratorsManagers().GetGenerators().Where(g=>g.HasSettings()))
				nodes.Add(new SELDAZOObjectDesignerSettingsNode(g));
		}

		/// <summary>
		/// This node has no context menu, so it reports an empty package Guid, a null key and
		/// false.
		/// </summary>
		public override bool GetContextMenu(out Guid package, out string key)
		{
			package = Guid.Empty;
			key = null;
			return false;
		}
	}
}
