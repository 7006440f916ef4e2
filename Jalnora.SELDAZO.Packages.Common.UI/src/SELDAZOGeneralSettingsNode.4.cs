/*
 * Makes the shared SELDAZOGeneralSettings instance the data of a tree node. The node also serves
 * as its own saveable data, so saving it writes that shared instance.
 */
using System;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.Architecture.UI.Framework.Packages;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public class SELDAZOGeneralSettingsNode : VirtualNode, Jalnora.Architecture.UI.Framework.Controls.ISaveableNodeData
	{

		/// <summary>
		/// Points to the TreeContext menu of the core UI package.
		/// </summary>
		public override bool GetContextMenu(out Guid package, out string key)
		{
			package = UIPackageGuid.Core;
			key = "TreeContext";
			return true;
		}

		public override object Data { get { return SELDAZOGeneralSettings.Instance; } }
		/// <summary>
		/// Returns the node itself. Its Save persists the shared settings instance and not any
		/// state held on the node.
		/// </summary>
		public override Jalnora.Architecture.UI.Framework.Controls.ISaveableNodeData DataToSave
		{
			get
			{
				return this;
			}
		}

		public void Save()
		{
			SELDAZOGeneralSettings.Instance.Save();
		}

	}
}
