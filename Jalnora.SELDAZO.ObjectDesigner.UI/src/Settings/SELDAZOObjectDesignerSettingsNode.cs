/*
 * Exposes a designer settings object as a model explorer node. The node's data is the settings
 * instance, and saves route through the node itself to that instance. A nested single-instance
 * class loads the settings lazily through the generator manager.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.UI.Icons;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.ModelExplorer.Nodes;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Settings
{
	public partial class SELDAZOObjectDesignerSettingsNode : VirtualNode, ISaveableNodeData
	{
		public override object Data
		{
			get { return _data.Instance; }
		}

		public override ISaveableNodeData DataToSave
		{
			// Returning the node itself means saving it runs Save below, which persists the
			// settings instance.
			get { return this; }
		}

		public void Save()
		{
			_data.Instance.Save();
		}

		#region Public Methods
		
		public override bool GetContextMenu(out Guid package, out string key)
		{
			key = "SettingsContextMenu";
			package = Package.Guid;
			return true;
		}

		#endregion

		#region Private Classes

		private partial class ThisSettings : SingleInstanceObject<BaseDesignerNodeSettingsAttributes>
		{
			public ThisSettings(IGeneratorManager genManager)
			{
				this.genManager = genManager;
			}

			/// <summary>
			/// The settings are fetched only while m_data is null, so later calls return the cached
			/// object whatever model they pass.
			/// </summary>
			public override BaseDesignerNodeSettingsAttributes Get(KBModel model)
			{
				if (m_data == null)
				{
					m_data = BaseDesignerNodeSettingsAttributes.GetDesignerObject(model, genManager);
				}
				return m_data;
			}

			public override string Name
			{
				get { return Instance.Name; }
			}
		}

		#endregion
	}
}
