/*
 * Exposes the shared general settings instance as a tree node's data and saves it through the node
 * itself. Data fills _data on first read, and DataToSave returns this node, so its Save writes the
 * cached object back as an Entity.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Udm.Framework;
using LanviRa.Utils.UI.Icons;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
    public partial class SELDAZOGeneralSettingsNode : VirtualNode, ISaveableNodeData
    {
        public override object Data 
		{ 
			get
			{
				// The instance is fetched once and cached, so later reads and Save work on that
				// same object.
				if (_data == null)
                {
                    _data = SELDAZOGeneralSettings.Instance;
                }

                return _data;
            }
        }

        public override ISaveableNodeData DataToSave { get { return this; } }

        public override bool GetContextMenu(out Guid package, out string key)
        {
            package = UIPackageGuid.Core;
            key = "TreeContext";

            return true;
        }

		/// <summary>
		/// Save uses only _data, which is set only by reading Data.
		/// </summary>
		public void Save()
        {
            ((Entity)_data).Save();
        }
	}
}
