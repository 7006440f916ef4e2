/*
 * Defines a tab in a web panel designer tree. It has a title and responsive-size properties, and
 * the commands, allowed child types and form output it offers depend on which container it is
 * nested in. Defaults and visibility for its two properties are looked up by property name, and
 * any other name throws. Markup generation is delegated to WebFormHelper, which appends into a
 * shared StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef templates substitute the node's InternalName, so a tab named X yields
	/// controls X_TabControl and MaintabResponsiveTable_X; GetAbstractWebForm looks up the second
	/// one by its id.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Description")]

	[ControlDef("TabControl", ControlType_Enum.Division, ControlVisibilityType_Enum.VisibleIfNotEmpty, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.Division, ControlVisibilityType_Enum.VisibleIfNotEmpty, "MaintabResponsiveTable_{InternalName}", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[Description("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public override string InternalCaption
		{
			// An empty or null title falls back to the base caption, so the tree always shows some
			// label.
			get { return (string.IsNullOrEmpty(this.Description)) ? base.InternalCaption : this.Description; }
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
		#region INodeGetDefaultValue
		/// <summary>
		/// Description defaults to the InternalName read from the supplied property bag rather than
		/// from this node, so the default follows whichever bag is being evaluated.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				// A null helper result is reported as false, meaning no default exists rather than
				// a null default.
				return value != null;
			}
			else
			{
				// Any property name other than the two handled above has no resolver, so the call
				// fails with the name and node path.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region INodeIsVisibleProperty
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				FormDesignerPart formDesignerpart = this.FormDesignerPart;

				// Responsive sizes are shown only when the form's generator is LanviRa; the
				// root element is expected to be a WebFormNode.
				return (formDesignerpart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LanviRa;
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region IGetCommands
		/// <summary>
		/// A tab nested anywhere under an Attributes or Filters section offers no commands;
		/// elsewhere it offers eight add-commands for grids, attribute sets, SDTs and multiple
		/// selection.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>())
			{
				yield break;
			}
			else if (this.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}
			else
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
				yield return new CommandAddSDT();
				yield return new CommandAddMultipleSelection();
			}
		}
		#endregion

		#region IWebFormGenerator

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The helper appends to the builder passed by ref, so the result is whatever it wrote
			// for this node.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			return sb.ToString();
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Under Filters only four simple content types are added; otherwise the general layout
		/// types are added, preceded by attribute-level items when under Attributes.
		/// SDTVariableNode is added only inside an SDT.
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
				// In this branch TextBlockNode is yielded here and again in the general list
				// below.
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
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These container types are yielded in every context, so groups, columns and further
			// tabs can nest inside any tab.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion

		#region IGetRowsCells

		/// <summary>
		/// Row and cell layout is computed entirely by the helper from this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion
	}
}
