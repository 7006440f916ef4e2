/*
 * Models one column node in the designer tree and hands most of its real work to SDLayoutHelper.
 * The ResponsiveSizes value lives in the node's property bag, and GetDefaultValue supplies its
 * default by asking SDLayoutHelper. Layout and row/cell generation both pass this node to the
 * helper. The layout call also passes the control name built from the "Column" id.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Code.Sections;
using Jalnora.SELDAZO.ObjectDesigner.Code;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.HTMLText, ControlVisibilityType_Enum.Visible, "Column_{InternalName}", false)]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator,
		INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override String InternalCaption
		{
			// Shows InternalName when one is set. A null or empty InternalName falls back to the
			// base caption, so the node never shows a blank label.
			get
			{
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Only "ResponsiveSizes" gets a default here, and it is computed from this node by
		/// SDLayoutHelper. Any other property name returns false with a null value, which leaves
		/// the default to other resolvers.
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

		/// <summary>
		/// Each call builds new command instances on demand, one per yield. Two enumerations
		/// therefore never share command objects.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromTransaction();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromSDT();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
		}

		/// <summary>
		/// The "Column" id must match the ControlDef name above, so that GetControlNameFromId can
		/// resolve this node's control.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"), null);
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
