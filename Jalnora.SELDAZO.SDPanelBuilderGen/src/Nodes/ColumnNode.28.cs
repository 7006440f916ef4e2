/*
 * Describes a single Column container in the panel designer tree. It shows its internal name as
 * its caption and offers six commands that add grids or attributes from transactions, data
 * providers or SDTs. Layout and row/cell generation are handed to SDLayoutHelper with this node
 * passed in. ResponsiveSizes is stored in the node's property bag, and GetDefaultValue computes
 * its default through the same helper.
 */
using System.Collections;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.IAR;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.Panel, ControlVisibilityType_Enum.Container, "Column_{InternalName}", false)]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
        public override string InternalCaption
		{
			get {
				// A null or empty InternalName falls back to the base caption, so an unnamed
				// column still shows a caption.
				if (String.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Only ResponsiveSizes has a computed default, taken from the helper's
				// attributes-section rule for this node; every other property name gives null and
				// returns false.
				case nameof(ResponsiveSizes):
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					return false;
			}
			return true;
		}

		/// <summary>
		/// This is an iterator method, so each enumeration creates six new command instances,
		/// always in this order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Builds the layout table for size s from the current ResponsiveSizes and the control
			// name made from the "Column" id; the last argument goes to the helper as null.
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
