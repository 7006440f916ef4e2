/*
 * Defines a hidden, generic column control for the panel designer. The control gets its caption,
 * responsive sizes, layout markup and row/cell listing from its own state and from SDLayoutHelper.
 * ResponsiveSizes lives in the node's property bag. When it has no value, the default resolver
 * calls GetDefaultValue, which asks SDLayoutHelper for the attributes-section default. GetLayout
 * passes those sizes, the node, its control name and the root form's grid scroll height map to the
 * helper.
 */
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections.Generic;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Column", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "Column_{InternalName}", false)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{

		/// <summary>
		/// Uses the internal name when one is set; a null or empty name falls back to the base
		/// caption, so an unnamed column still shows a label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes		
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}

			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		/// <summary>
		/// Only "ResponsiveSizes" gets a computed default and returns true; any other property name
		/// gives null and false, leaving the caller to use its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;
				default:
					value = null;
					return false;
			}
		}

		/// <summary>
		/// This is an iterator, so the six grid and attribute commands are created anew each time
		/// the sequence is enumerated; nothing is cached between calls.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromTransaction();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromSDT();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The form designer part's root element is cast to SDForm to supply the grid scroll
			// height map for the table built for size s.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			// The helper's result is cast with "as", so a result that is not a string[][] comes
			// back as null.
			return SDLayoutHelper.GetRowsCells(this) as string[][];
		}

		public override int GetHelpPageId()
		{
			return 19990;
		}	
	} 
}
