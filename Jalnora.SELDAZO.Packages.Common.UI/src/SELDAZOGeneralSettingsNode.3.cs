/*
 * Tree node for the general settings. It shows the shared SELDAZOGeneralSettings instance as its
 * data and serves as its own save target, so saving the node saves that shared instance.
 */
using System;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Architecture.UI.Framework.MessageBoxes;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UI.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public class SELDAZOGeneralSettingsNode : Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes.VirtualNode, Architecture.UI.Framework.Controls.ISaveableNodeData
	{
		public override object Data
		{
			get { return SELDAZOGeneralSettings.Instance; }
		}

		/// <summary>
		/// The node returns itself as the object to save. Its Save forwards to the same shared
		/// instance that Data returns.
		/// </summary>
		public override Architecture.UI.Framework.Controls.ISaveableNodeData DataToSave
		{
			get { return this; }
		}

		/// <summary>
		/// Unlike LanviRaNode, this node asks for the core package's "TreeContext" menu and returns
		/// true.
		/// </summary>
		public override bool GetContextMenu(out Guid package, out string key)
		{
			package = UIPackageGuid.Core;
			key = "TreeContext";
			return true;
		}

		public void Save()
		{
			SELDAZOGeneralSettings.Instance.Save();
		}
	}
}
