/*
 * Defines a designer node for one tab page in a web panel tree. The child node types it allows
 * depend on whether it sits inside a filters section or an attributes section. It supplies default
 * values and visibility rules for its Description and ResponsiveSizes properties, and writes form
 * markup through WebFormHelper. GetWebForm produces the plain form, while GetAbstractWebForm
 * produces the responsive form built around the MainTabResponsiveTable control. Commands for
 * adding grids, attributes and selections are offered only outside attributes and filters
 * sections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region TabNode

	#region NODE_DEFINITION
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	#region GENERATOR
	 [ControlDef("MainTabResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "MaintabResponsiveTable_{InternalName}", true)]
 [ControlDef("TabControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_TabControl", true)]
	#endregion GENERATOR
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region CHILD_TYPES
		/// <summary>
		/// Inside a FiltersNode, only the four leaf types here plus the shared containers below are
		/// allowed. Inside an AttributesNode, the attribute-style leaves come first and the general
		/// list is yielded after them, so TextBlockNode is produced twice in that case.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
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

				// SDTVariableNode is offered only when CommonHelpers.IsInsideSDT returns true for
				// this node.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// Group, columns, tabs and line separators are yielded on every path, so tabs can be
			// nested inside other tabs.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion

		#region REGION_PROPERTIES
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion
		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is shown only when the root web form uses the Responsive generator.
			// Any other property name throws a WebPanelDesignerException that names the property
			// and this node's path.
			if (propertyName == "ResponsiveSizes")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			// An untitled tab gets its internal name, read from the property bag, as its title.
			if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}

			// The helper's value is kept and reported as a default only when it is non-null. Any
			// name other than Description or ResponsiveSizes throws.
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}

			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			return value != null;
		}

		#endregion

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder generatedCode = new StringBuilder();
			// The helper appends into the builder passed by ref, so the string returned is
			// whatever it wrote.
			WebFormHelper.GenerateAttributesInFormSection(this, ref generatedCode, webFormPart);
			return generatedCode.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder generatedCode = new StringBuilder();
			// The id refers to the ControlDef declared on this class, whose name pattern is
			// MaintabResponsiveTable_{InternalName}. For a tab named Tab1, that gives
			// MaintabResponsiveTable_Tab1.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref generatedCode, webFormPart);
			return generatedCode.ToString();
		}
		#endregion
		#region COMMAND
		#region IGetCommands Members
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// yield break returns an empty sequence, not null, so callers see no commands for tabs
			// nested in attributes or filters sections.
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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
		#endregion

		#region INTERNALCAPTION
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Description is null or empty, for example
				// after the user clears the title.
				if (string.IsNullOrEmpty(this.Description))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Description;
				}
			}
		}
		
		#endregion

		public override int GetHelpPageId()
		{
			return 19978;
		}

	}
	#endregion NODE_DEFINITION
	#endregion TabNode
}
