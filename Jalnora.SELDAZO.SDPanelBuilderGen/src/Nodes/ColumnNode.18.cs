/*
 * Describes one column in a panel layout designer. SDLayoutHelper computes the default value of
 * ResponsiveSizes from this node. The same helper builds the layout table and the row/cell grid,
 * so this class mostly supplies itself and its settings. GetCommands offers a fixed set of actions
 * that add grids or attributes to the column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Column", ControlType_Enum.Server, ControlVisibilityType_Enum.All, "Column_{InternalName}", false)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		#region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption, so an unnamed
				// column still shows some caption.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}
		#endregion Properties

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Answers only for "ResponsiveSizes", computing the default from this node's position and
		/// contents through SDLayoutHelper. Any other name sets value to null and returns false,
		/// which tells the caller no default was supplied.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}

			value = null;
			return false;
		}
		#endregion

		#region Commands
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// This is an iterator, so each enumeration creates new command instances, always in
			// this order. Grid commands come first, then attribute commands.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}
		#endregion Commands

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            // GetLayout expects the form's root element to be an SDForm, because the result of the
            // cast is dereferenced directly. Its grid scroll height map is passed along with the
            // responsive sizes, the requested layout size and the control name built from
            // "Column".
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}
		#endregion
		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// Row and cell extraction is left entirely to SDLayoutHelper.
			return SDLayoutHelper.GetRowsCells(this);
		}
		#endregion
		#region Help

		/// <summary>
		/// Return the Help Page Id for NodeEditor (ContextPane)
		/// </summary>
		/// <returns></returns>
		public override int GetHelpPageId()
		{
			return 19990;
		}
		#endregion
	}
}
