/*
 * Defines a tab node in the web panel designer tree. It has two properties, a title and responsive
 * sizes. The child node types and commands it offers depend on whether it sits inside a filters or
 * attributes section. It produces web form text through WebFormHelper. The property bag calls
 * GetDefaultValue and IsVisibleProperty by property name, so each name declared with a matching
 * resolver attribute needs a branch there. GetWebForm serves the standard form generator, and
 * GetAbstractWebForm serves the abstract one, using the MainTabResponsiveTable control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Collections;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.CustomTypes;
using Tom=Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
/// <summary>
/// GetAbstractWebForm resolves the "MainTabResponsiveTable" id declared here, so renaming that
/// ControlDef id means updating that call too.
/// </summary>
[ NodeDefinition ( "Tab" , false , "LanviRa.Resources.Icons, Tab" , typeof ( LanviRa.Resources.Icons ) , InternalNameVisible = false , CaptionProperties = "Description" ) ]
	[ ControlDef ( "MainTabResponsiveTable" , ControlType_Enum.VisibleControl , ControlVisibilityType_Enum.AnyFormRelatedFrame , "MaintabResponsiveTable_{InternalName}" , true ) ]
	[ ControlDef ( "TabControl" , ControlType_Enum.VisibleControl , ControlVisibilityType_Enum.AnyFormRelatedFrame , "{InternalName}_TabControl" , true ) ]
	public class TabNode :
		BaseDesignerNode , 
		IWebFormGenerator , 
		IGetCommands , 
		INodeGetDefaultValue , 
		IAbstractWebFormGenerator , 
		INodeIsVisibleProperty , 
		IGetRowsCells 
	{
		/// <summary>
		/// When unset, the title defaults to InternalName through GetDefaultValue, and
		/// InternalCaption shows it whenever it is not empty.
		/// </summary>
		[ NodePropertyDefinition ] [ BaseDesignerNodeDefaultValueResolver ( "InternalName" ) ] [ Description ( "Title" ) ] public string Description {  get	{ return GetPropertyValue < string > ( "Description" ) ; }  set	{ SetPropertyValue ( "Description" , value ) ; }  }
		/// <summary>
		/// This property is shown only when the root form uses the abstract generator; see
		/// IsVisibleProperty.
		/// </summary>
		[ NodePropertyDefinition ] [ BaseDesignerNodeDefaultValueResolver ( "OnAddOrRemoveNode" ) ] [ BaseDesignerNodeVisibleResolver ( "OnParentChange" ) ] public ResponsiveSizes ResponsiveSizes {  get	{ return GetPropertyValue < ResponsiveSizes > ( "ResponsiveSizes" ) ; }  set	{ SetPropertyValue ( "ResponsiveSizes" , value ) ; }  }
		
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The cast assumes the designer's root element is a WebFormNode. Any other property
			// name falls through to the exception, so a visibility resolver added to another
			// property needs its own branch here.
			if (propertyName == "ResponsiveSizes")
				return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Abstract;
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					// This case returns true even when InternalName is null. The ResponsiveSizes
					// case reports success only when the helper gave back a non-null value.
					value = properties.GetPropertyValue<string>("InternalName");
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webFormInfo = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref webFormInfo, webFormPart);
			return webFormInfo.ToString();
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webFormInfo = new StringBuilder();
			// Unlike GetWebForm, this path passes the responsive table control's name and the
			// current ResponsiveSizes to the helper.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref webFormInfo, webFormPart);
			return webFormInfo.ToString();
		}
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only simple input nodes are offered. The layout types
			// yielded after the if/else (group, columns, tabs, separator) are still added in every
			// case.
			if(IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section the field-level types come first, ahead of the
				// general content list. TextBlockNode is then yielded twice.
				if(IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ComboNode);
					yield return typeof(TextBlockNode);
				}
				yield return typeof(ActionsNode);
				yield return typeof(AttributesNode);
				yield return typeof(WebComponentNode);
				yield return typeof(EmbeddedPageNode);
				yield return typeof(ImageNode);
				yield return typeof(TextBlockNode);
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);
				// SDT variables are offered only when the tab lies somewhere inside an SDT.
				if(CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#region Overrides
		#region IGetCommands Members
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attributes or filters sections the tab offers no commands. The result is an
			// empty sequence, not null.
			if(IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
			{
				yield break;
			}
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
		#endregion
		public override string InternalCaption
		{ 
			get
			{
				// A null or empty title falls back to the base caption, so the tree never shows a
				// blank label from this property.
				if(string.IsNullOrEmpty(Description))
				{
						return base.InternalCaption;
				}
				else
				{
					return Description;
				}
			}
		}
		public override int GetHelpPageId()
		{
			return 19978;
		}
		#endregion
	}
}
