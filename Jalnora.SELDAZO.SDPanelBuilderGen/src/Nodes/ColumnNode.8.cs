/*
 * Defines the "Column" layout node of the panel designer tree, which registers as a visible layout
 * control named "Column_{InternalName}". Its ResponsiveSizes property is kept in the node's
 * property bag, and its default is supplied through GetDefaultValue from SDLayoutHelper. The node
 * offers six commands that add grids or attributes from a transaction, data provider or SDT. For
 * layout output it hands itself, the root form's grid scroll height map and its control name to
 * SDLayoutHelper, which also builds its rows and cells.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.Layout, ControlVisibilityType_Enum.Visible, "Column_{InternalName}", false)]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// Shows the control name when one is set; an empty or null InternalName falls back to the
		/// base caption.
		/// </summary>
		public override string InternalCaption
		{ 
			get 
			{
				if (!string.IsNullOrEmpty(this.InternalName))
				{ 
					return this.InternalName;
				}
				return base.InternalCaption;
			}
		}

		[NodePropertyDefinition()] 
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{ 
			// Read and written under the key "ResponsiveSizes", the same name GetDefaultValue
			// checks for.
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } 
			set { this.SetPropertyValue("ResponsiveSizes", value); } 
		}

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only "ResponsiveSizes" gets a computed default; any other name sets value to null
            // and returns false.
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            value = null;
            return false;
        }

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The iterator creates new command objects on each enumeration, in this fixed order.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

   #region Implement ISDLayoutGenerator

        public String GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // Passes null for one helper argument and reads the grid scroll height map from the
            // root form on every call.
            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

   #endregion

        public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19990;
		}

	}

}
