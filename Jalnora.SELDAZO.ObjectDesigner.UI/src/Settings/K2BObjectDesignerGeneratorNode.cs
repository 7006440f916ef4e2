/*
 * Builds model explorer settings nodes for object designer generators. A parent node lists one
 * child node per generator manager that the package reports. Each child exposes that generator's
 * designer settings. The child returns its settings instance as Data and itself as DataToSave, so
 * saving through the framework reaches Save.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

using Artech.Architecture.UI.Framework.Controls;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UI.UI;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Settings
{
	internal class K2BBaseDesignerSettingsNode : VirtualNode
	{

		protected override void ReloadNodes(List<IModelTreeNode> nodes)
		{
			// Base children are loaded first, and the generator nodes are appended after them.
			base.ReloadNodes(nodes);

			// If no generators are reported, only the base nodes remain.
			foreach (IGeneratorManager g in Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetIGeneratorsManagers().GetGenerators())
			{
	
					nodes.Add(new K2BObjectDesignerSettingsNode(g));
			}
		}

		public override bool IsRoot
		{
			get { return base.IsRoot; }
		}

		public override bool HasChildren
		{
			get { return base.HasChildren; }
		}


	}

	public partial class K2BObjectDesignerSettingsNode : VirtualNode, ISaveableNodeData
	{
		private partial class thisSettings : SingleInstanceObject<BaseDesignerNodeSettingsAttributes>
		{
			/// <summary>
			/// The stored manager is later passed to Get to resolve the settings for a model.
			/// </summary>
			public thisSettings(IGeneratorManager genManager) : base()
			{
				this.genManager = genManager;
			}

			public override BaseDesignerNodeSettingsAttributes Get(KBModel model)
			{
				return BaseDesignerNodeSettingsAttributes.GetDesignerObject(model, this.genManager);
			}

			public override string Name
			{
				get { return this.Instance.Name; }
			}
		}

		public override object Data
		{
			get { return this._data.Instance; }
		}

		public override ISaveableNodeData DataToSave
		{
			// Returning this node makes the framework's save call go through Save below.
			get { return this; }
		}

		public void Save()
		{
			this._data.Instance.Save();
		}

		public override bool GetContextMenu(out Guid package, out string key)
		{
			// The key and the package Guid together select the menu, and returning true signals
			// that a menu exists.
			key = "SettingsContextMenu";
			package = Package.Guid;

			return true;
		}


	}
}
