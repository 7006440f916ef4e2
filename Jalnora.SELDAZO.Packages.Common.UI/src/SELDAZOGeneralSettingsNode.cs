/*
 * Preferences node titled "General" that exposes the model's SELDAZOGeneralSettings as its data,
 * loading them on first read. The node is its own saveable data, so Save writes the settings back.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;
using LanviRa.Utils.UI.Icons;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public class SELDAZOGeneralSettingsNode : VirtualNode, ISaveableNodeData
	{
	    private SELDAZOGeneralSettings _data;

		public SELDAZOGeneralSettingsNode()
            : base("General", IconResolver.GetIcon("LanviRa"), IconResolver.GetIcon("LanviRa"), false)
        {
			
        }

        public override object Data
        {
            get
            {
                // Settings are read once from the model current at first access and then cached; a
                // null result is fetched again on the next read.
                if (_data == null)
                {
                    _data = SELDAZOGeneralSettings.Get(LanviRa.Utils.Context.Model);
                }

                return _data;
            }
        }

	    public override ISaveableNodeData DataToSave
	    {
            get
            {
                return this;
            }
	    }

	    /// <summary>
	    /// Save goes through Data, so it loads the settings first if they were never read.
	    /// </summary>
	    public void Save()
	    {
	        ((SELDAZOGeneralSettings)this.Data).Save();
	    }

	    /// <summary>
	    /// Uses the core UI package's "TreeContext" menu for this node.
	    /// </summary>
	    public override bool GetContextMenu(out Guid package, out string key)
	    {
	        package = Artech.Architecture.UI.Framework.Packages.UIPackageGuid.Core;
	        key = "TreeContext";
	        return true;
	    }
	}
}
