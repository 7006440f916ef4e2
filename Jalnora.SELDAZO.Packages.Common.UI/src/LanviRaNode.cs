/*
 * Builds the root node of the preferences tree. A fixed "General" settings node comes first, then
 * one settings node for each generator manager whose HasSettings returns true. The root offers no
 * context menu.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.UI.Framework.ModelExplorer.Nodes;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UI.Settings;
using LanviRa.Utils.UI.Icons;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
    internal class LanviRaNode : VirtualNode
    {
        public LanviRaNode() : base (Resources.LanviRa, IconResolver.GetIcon("LanviRa"), 
                                        IconResolver.GetIcon("LanviRa"), true)
        {
        }

        protected override void ReloadNodes(List<IModelTreeNode> nodes)
        {
            nodes.Add(new SELDAZOGeneralSettingsNode());

            // Each reload creates a new node and stores it on its manager, so SettingsNode always
            // points at the node now in the tree; the cast reads back that value.
            foreach (IGeneratorManager generatorManager in Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetIGeneratorsManagers().GetGenerators().Where(g => g.HasSettings()))
            {
                generatorManager.SettingsNode = new SELDAZOObjectDesignerSettingsNode(generatorManager);
                nodes.Add((SELDAZOObjectDesignerSettingsNode) generatorManager.SettingsNode);
            }
        }

        /// <summary>
        /// An empty Guid, a null key and false together mean no context menu is shown.
        /// </summary>
        public override bool GetContextMenu(out System.Guid package, out string key)
        {
            package = System.Guid.Empty;
            key = null;
            return false;
        }
    }
}
