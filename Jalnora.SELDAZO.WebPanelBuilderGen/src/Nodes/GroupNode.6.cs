/*
 * A designer node for a titled group panel in a web panel layout. Its properties live in the base
 * node's property bag under string keys, and the resolver attributes route to GetDefaultValue and
 * IsVisibleProperty for defaults and visibility. GetWebForm emits classic form markup and
 * GetAbstractWebForm emits responsive layout markup. Each one wraps the content that WebFormHelper
 * appends between a begin-group and an end-group fragment. Whether the group sits under a
 * FiltersNode or an AttributesNode ancestor decides which child types and commands it offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "GroupControl" and "GroupMainTabResponsiveTable" are the keys that
	/// GetAbstractWebForm passes to GetControlNameFromId. Their templates build names from
	/// InternalName, for example "MainGroupResponsiveTable_{InternalName}".
	/// </summary>
	[ControlDef("GroupControl", ControlType_Enum.AttributeName, ControlVisibilityType_Enum.ShowAndModify, "{InternalName}", true, new Type[] { })]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", CaptionProperties = "Caption", InternalNameVisible = true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.AttributeName, ControlVisibilityType_Enum.ShowAndModify, "MainGroupResponsiveTable_{InternalName}", true, new Type[] { })]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Public Properties
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { base.SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue("Group_Tabular")]
		[Description("Class")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Theme)]

		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue. It may be null, which the
			// generators turn into an empty class string.
			get { return (ClassType)GetClassType("Theme"); }
			set { base.SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { base.SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// This function will be called to determine whether the property is visible
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes names this resolver. It is shown only when the root web form
			// generates through AbstractWebForm, the same path that GetAbstractWebForm serves. Any
			// other name throws, so every new property with a visible resolver needs a case here.
			switch (propertyName)
			{

				case "ResponsiveSizes":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm);
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// This function will be called to reset or to restore the property value to its default value
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// This method both supplies a default value and reports through its return value
			// whether one exists. Unlisted property names throw instead of returning false.
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Caption":
					string internalName;
					// The default caption splits camel case by inserting a space wherever a
					// lowercase letter is followed by an uppercase one. For example,
					// "CustomerData" becomes "Customer Data", while an all-uppercase name is left
					// unchanged.
					if ((internalName = properties.GetPropertyValue<string>("InternalName")) != null)
						value = Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
					else
						value = null;
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// Returns false when InternalName was null or the helper produced no responsive sizes.
			// In that case no default is applied.
			return (value != null);
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}


		public override string InternalCaption
		{
			get
			{
				// An empty or null caption falls back to the base caption, so the designer tree
				// never shows a blank label.
				return string.IsNullOrEmpty(Caption) ? base.InternalCaption : Caption;
			}
		}
		#endregion

		#region Web form generators

		/// <summary>
		/// This function returns the web form code fragment associated
		/// to this node.
		/// </summary>
		/// <returns>Code fragment.</returns>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			// The begin fragment must come before the attributes are appended, and EndGroup must
			// come after them. Otherwise the generated content would not nest inside the group.
			builder.Append(WebForm.BeginGroup(this.InternalName, (this.Theme != null ? this.Theme.ToString() : string.Empty), this.Caption));

			// The builder is passed by ref, and the helper appends this section's attributes
			// straight into it.
			WebFormHelper.GenerateAttributesInFormSection(this, ref builder, webFormPart);
			builder.Append(WebForm.EndGroup());

			return builder.ToString();
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Caption));

			// The responsive table is named from the second ControlDef and is sized by this node's
			// ResponsiveSizes value.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref builder, webFormPart);		
			builder.Append(WebLayoutHelper.EndGroup());

			return builder.ToString();
		}

		#endregion

		#region Class Overridden
		public override int GetHelpPageId()
		{
			return 19922; 
		}
		#endregion

		#region IGetCommands Members

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside filters, only these field-level types are offered, plus the four container
			// types at the end. Inside an attributes section, attribute-level types are added in
			// front of the general container list.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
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

				// SDT variables are offered only when the node lies inside an SDT structure.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// Nested groups, columns, tabs and separators are offered in every context.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Sections for attributes and filters offer no add commands. Each returns an empty
			// sequence before any command is built.
			if (this.IsInsideParentType<AttributesNode>())
				yield break;
			if (this.IsInsideParentType<FiltersNode>())
				yield break;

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

	}
}
