/*
 * A model-explorer node for one generator's designer settings. Data loads the settings object from
 * the current model on first access and caches it. Reset clears the cache, so the next access to
 * Data or Save reloads it. The node itself acts as the save target.
 */
using System;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.ModelExplorer.Nodes;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using LanviRa.Utils.UI.Icons;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Settings
{
	public class K2BObjectDesignerSettingsNode : VirtualNode, ISaveableNodeData
	{
		#region Data Members

		private BaseDesignerNodeSettingsAttributes _data;
		private readonly IGeneratorManager genManager;

		#endregion

		#region Constructors

		public K2BObjectDesignerSettingsNode(IGeneratorManager genManager)
			: base(genManager.GeneratorDescription,
				IconResolver.GetIcon(genManager.Icon),
				IconResolver.GetIcon(genManager.Icon),
				false)
		{
			this.genManager = genManager;
		}

		#endregion

		#region IVirtualNodeData Members

		public override object Data 
		{
			get 
			{
				if (_data == null)
				{
                    // Loaded lazily against the current Context.Model. The result stays cached
                    // until Reset is called.
                    _data = BaseDesignerNodeSettingsAttributes.GetDesignerObject(Context.Model, genManager);
				}

				return _data;
			}
		}

		public override ISaveableNodeData DataToSave 
		{
			get { return this; }
		}

		#endregion

		public void Save()
		{
			((BaseDesignerNodeSettingsAttributes)Data).Save();
		}

		public override bool GetContextMenu(out Guid package, out string key)
		{
			// Together with the package Guid, this key picks the context menu to show for this
			// node.
			key = "SettingsContextMenu"; 
			
			package = Package.Guid;
			
			return true;
		}

		public void Reset()
		{
			_data = null;
		}

		public Guid GeneratorId { get { return genManager.Id; } }
	}
}
