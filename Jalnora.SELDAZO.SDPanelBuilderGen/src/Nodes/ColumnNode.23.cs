/*
 * Represents a single column in the designer layout. Its caption prefers the node's own
 * InternalName, and its ResponsiveSizes default comes from SDLayoutHelper. It offers commands that
 * add grids or attributes from a transaction, data provider or SDT. Layout generation and the
 * row/cell listing are both handed to SDLayoutHelper with the node itself as argument.
 */
using System.Collections.Generic;
using System.Xml;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.Layout, ControlVisibilityType_Enum.ReadWrite, "Column_{InternalName}")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		#region Common

		public override string InternalCaption
		{
			get
			{ 
				// An InternalName that is null or empty falls back to the base caption, so an
				// unnamed column still shows something.
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;
				return base.InternalCaption;
			}
		}

		#endregion


		#region Properties

		/// <summary>
		/// The string key "ResponsiveSizes" in the getter and setter must match the case label in
		/// GetDefaultValue, or the default is never supplied.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region Implementation of INodeGetDefaultValue

		/// <summary>
		/// Only "ResponsiveSizes" gets a default here. Any other name sets value to null and
		/// returns false, signalling that this node supplies no default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true; 
			}

			value = null;
			return false;
		}

		#endregion

		
		#region Implementation of IGetCommands

		/// <summary>
		/// This is an iterator, so every enumeration creates new command objects. The three grid
		/// commands are yielded before the three attribute commands.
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

		#endregion

		#region ISDLayoutGenerator interface implementation

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
            // The control name comes from the id "Column", the same id given as the first
            // ControlDef argument.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"));

        }

		#endregion
		
		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region Overrides of BaseDesignerNode

		public override int GetHelpPageId()
		{
			return 19990;
		}

		#endregion
	}
}
