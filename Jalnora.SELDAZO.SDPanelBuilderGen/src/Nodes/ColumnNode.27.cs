/*
 * Represents one column in the panel designer, keeping its responsive sizes in the node's property
 * bag and handing layout generation to SDLayoutHelper. When the bag asks for a default for
 * ResponsiveSizes, GetDefaultValue computes one from this node, and GetLayout reads that property
 * back when it builds the table. The node also offers a fixed set of add-grid and add-attributes
 * commands, and it reports its rows and cells through the same helper.
 */
using System.Collections.Generic;
using System.Xml;
using Jalnora.Common;
using Jalnora.Common.Brokers;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Reorganization;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Instructions;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Language.Services;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Properties.PropertyDescriptors;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices.Model;
using Jalnora.Genexus.Common.Parts.Attribute;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Dependencies;
using Jalnora.Genexus.Common.Procedures;
using Jalnora.Genexus.Common.Errors;
using Jalnora.Common.Controls;
using Jalnora.Architecture.UI.Framework.Design;
using Jalnora.Architecture.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types.Notification;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Services.SyncGenProperties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils.CodeGen.References;
using LanviRa.Utils.CodeGen.Model.Block;
using LanviRa.Utils.CodeGen.Model.Language;
using LanviRa.Utils.CodeGen.Model.Language.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Internal.Commands;
using Jalnora.SELDAZO.ObjectDesigner.References.Design.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), CaptionProperties="InternalName",InternalNameVisible=true,InternalNameDescription="ControlName")]
	[ControlDef("Column", ControlType_Enum.NODE, ControlVisibilityType_Enum.PUBLIC_CONTROL, "Column_{InternalName}", false)]
	public class ColumnNode:BaseDesignerNode
												,ISDLayoutGenerator
												,INodeGetDefaultValue
												,IGetRowsCells
												,IGetCommands
	{
		
		
		
		/// <summary>
		/// Shows the internal name when one is set; a null or empty name falls back to the base
		/// caption, so an unnamed column still has a label in the designer tree.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}
		
		
		
/// <summary>
/// Backed by the "ResponsiveSizes" bag entry; the resolver attribute names OnAddOrRemoveNode, and a
/// requested default comes from GetDefaultValue below.
/// </summary>
[NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get 
			{ 
				return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}
		
		/// <summary>
		/// Answers default requests for this node's properties: only "ResponsiveSizes" is handled,
		/// with a value computed by SDLayoutHelper from this node rather than from the passed bag;
		/// any other name leaves value null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			
			if (propertyName == "ResponsiveSizes") 
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}
			
			return false;
		}
		
		
		/// <summary>
		/// Lazily yields a new instance of each command on every enumeration, in a fixed order:
		/// grid from transaction, data provider, SDT, then attributes from transaction, SDT, data
		/// provider.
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
		/// <summary>
		/// Builds the layout for size s from the current ResponsiveSizes, passing this node and a
		/// control name derived from the "Column" id; the final argument is passed as null.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null);
		}
		
		public string[][] GetRowsCells()
		{
		   return SDLayoutHelper.GetRowsCells(this);
		}
		
		/// <summary>
		/// Returns a fixed help page number for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
		
	}
}
