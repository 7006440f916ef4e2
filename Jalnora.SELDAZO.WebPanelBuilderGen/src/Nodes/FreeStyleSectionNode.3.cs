/*
 * Defines a designer node for a free-style section that sits inside a grid and serves as one of
 * its content views. Its paging and per-size column properties live in the node's property bag,
 * read and written by property name. GetDefaultValue and IsVisibleProperty answer for them: paging
 * properties go to shared helpers, and column sizes follow the Columns value and the root form's
 * generator. As grid content, it names the parent grid's related controls and emits view-switch
 * code. It can also fill itself with one child holding nodes built from candidate attributes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.DesignerServices;
using Jalnora.SELDAZO.Common.Support;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The SwitchToGridView method declared here is produced by GenerateSwitchGridViewCode through
	/// the matching implementer attribute below.
	/// </summary>
	[NodeDefinition("FreeStyleSection", false, "Layout", InternalNameVisible = false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.returnString, MethodVisibilityType_Enum.Standard, "'ToggleContentView_{InternalName}'", true)]
	public class FreeStyleSectionNode : BaseDesignerNode, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty, IGridElementContent, IMethodsGenerator
	{
		/// <summary>
		/// Page, PagingMode, ScrollBar and PageOptions have their defaults and visibility answered
		/// by ContentPagePropertiesBasicFunctions through GetDefaultValue and IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get => GetPropertyValue<int>(nameof(Page));
			set => SetPropertyValue(nameof(Page), value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get => GetPropertyValue<PagingMode>(nameof(PagingMode));
			set => SetPropertyValue(nameof(PagingMode), value);
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get => GetPropertyValue<ScrollBar>(nameof(ScrollBar));
			set => SetPropertyValue(nameof(ScrollBar), value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get => GetPropertyValue<string>(nameof(PageOptions));
			set => SetPropertyValue(nameof(PageOptions), value);
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			get => GetPropertyValue<int>(nameof(Columns));
			set => SetPropertyValue(nameof(Columns), value);
		}

		/// <summary>
		/// Each of the four size-specific column counts defaults to the current Columns value; for
		/// example, with Columns set to 3 an unset ColumnsExtraSmall resolves to 3.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public int ColumnsExtraSmall
		{
			get => GetPropertyValue<int>(nameof(ColumnsExtraSmall));
			set => SetPropertyValue(nameof(ColumnsExtraSmall), value);
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public int ColumnsSmall
		{
			get => GetPropertyValue<int>(nameof(ColumnsSmall));
			set => SetPropertyValue(nameof(ColumnsSmall), value);
		}


		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[Category("Appearance")]
		public int ColumnsMedium
		{
			get => GetPropertyValue<int>(nameof(ColumnsMedium));
			set => SetPropertyValue(nameof(ColumnsMedium), value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsLarge
		{
			get => GetPropertyValue<int>(nameof(ColumnsLarge));
			set => SetPropertyValue(nameof(ColumnsLarge), value);
		}

		/// <summary>
		/// Yields null when the parent is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode() => Parent as BaseGridNode;

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Property names not handled below leave value null, so the method returns false.
			value = null;
			switch (propertyName)
			{
				case nameof(Page):
				case nameof(PagingMode):
				case nameof(ScrollBar):
				case nameof(PageOptions):
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case nameof(ColumnsLarge):
				case nameof(ColumnsMedium):
				case nameof(ColumnsSmall):
				case nameof(ColumnsExtraSmall):
					// The int is boxed, so value is never null here and the method returns true.
					value = GetPropertyValue<int>(nameof(Columns));
					break;
			}
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(Page):
				case nameof(PagingMode):
				case nameof(ScrollBar):
				case nameof(PageOptions):
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case nameof(ColumnsLarge):
				case nameof(ColumnsMedium):
				case nameof(ColumnsSmall):
				case nameof(ColumnsExtraSmall):
					// Column-size properties are shown only when the root form's generator is the
					// Columns generator.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Columns;
			}
			// Any property name without a case above is reported as having no visibility resolver.
			throw new WebPanelDesignerException(string.Format(
							LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented,
							propertyName, Path));
		}

		/// <summary>
		/// This view has no security: HasSecurity is false and the active-view security condition
		/// is null.
		/// </summary>
		bool IGridElementContent.HasSecurity => false;

		/// <summary>
		/// The node's internal name serves as the code that identifies this content view.
		/// </summary>
		string IGridElementContent.GetCode() => InternalName;

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage() =>
			GlobalSettings.GetLayoutContentViewImage(Model);

		string IGridElementContent.GetOnActiveViewSecurityCondition() => null;

		/// <summary>
		/// The container control is the parent's control for the "MainGridResponsiveTable" id.
		/// </summary>
		string IGridElementContent.GetContainerControlName() => ((BaseDesignerNode)Parent).GetControlNameFromId("MainGridResponsiveTable");

		/// <summary>
		/// An iterator: nothing runs until the result is enumerated, and it yields between zero and
		/// four control names taken from the enclosing grid.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			if (gridNode.ShouldGeneratePaging())
				yield return gridNode.InternalName.PagingControlContainerName();

			if (gridNode.ShouldGenerateGridSettings())
				yield return gridNode.InternalName.SettingsControlContainerName();

			// Action regions are checked and named by the same position strings, so the left and
			// right names stay paired with their checks.
			if (gridNode.HasActionWithPosition("Grid-Associated (Left)"))
				yield return gridNode.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

			if (gridNode.HasActionWithPosition("Grid-Associated (Right)"))
				yield return gridNode.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));

		}

		/// <summary>
		/// No extra code is emitted when this view becomes active.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb) { }


		IFilterContext IGridElementContent.GetFilterContext() => GetParentOfType<IFilterContext>(this);

		/// <summary>
		/// Callers asking this content for an abstract web form get NotSupportedException.
		/// </summary>
		string IGridElementContent.GetAbstractWebForm()
		{
			throw new NotSupportedException();
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, GridFieldsType fieldsType)
		{
			// With a null or empty list no AttributesNode is created at all.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				// One AttributesNode is attached first, and every candidate becomes a child of it,
				// in list order.
				AttributesNode node = new AttributesNode(this, this.FormDesignerPart);
				this.AddNewChild(node);
				foreach (AbstractAttribute candidateAtt in candidateAttributes)
					AddAttribute(candidateAtt, node, fieldsType);
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, GridFieldsType fieldsType)
		{
			switch (fieldsType)
			{
				// Struct items become SDT variable nodes bound to the parent grid's SdtOrBC,
				// carrying the candidate's field.
				case GridFieldsType.StructItem:
					SDTVariableNode sdtn = new SDTVariableNode(atts, atts.FormDesignerPart);
					sdtn.SDT = GetParentBaseGridNode().SdtOrBC;
					sdtn.CandidateInternalName = att.CandidateInternalName;
					sdtn.Field = att.Field;
					atts.AddNewChild(sdtn);
					break;
				case GridFieldsType.Variable:
					VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
					varNode.CandidateInternalName = att.CandidateInternalName;
					varNode.BasedOn = att.BasedOn;
					varNode.Visible = att.VisibleDefault;
					// Both load flags can be set when the grid has a base transaction and a data
					// provider.
					if (GetParentBaseGridNode().BaseTrn != null)
						varNode.LoadFromAttribute = true;
					if (GetParentBaseGridNode().DataProvider != null)
						varNode.LoadFromDataProvider = true;
					atts.AddNewChild(varNode);
					break;
				default:
					// Only candidates based on an attribute or variable become attribute nodes,
					// referencing the object by its key.
					if (att.BasedOn.BasedOn == BasedOnType.AttributeOrVariable)
					{
						AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
						attNode.CandidateInternalName = att.CandidateInternalName;
						attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attNode.Visible = att.VisibleDefault;
						atts.AddNewChild(attNode);
					}
					else
					{
						// Any other kind is reported as an internal error and the item is skipped,
						// so the section simply gets no child for it.
						LanviRa.Utils.SELDAZOOutput.InternalError("Add unknown fieldtype item to Free Style Section. Item '" + att.CandidateInternalName + "'.", @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.0.1 - Nightbuild\LanviRa\Designer\Artech.SELDAZO.WebPanelBuilderGen\Nodes\FreeStyleSectionNode.cs", 294);
					}
					break;
			}
		}

		/// <summary>
		/// No parameters are generated for this node's methods, and user-written parameters are not
		/// kept.
		/// </summary>
		string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method) => null;

		bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method) => false;

		[BaseDesignerNodeMethodImplementer("SwitchToGridView")]
		public string GenerateSwitchGridViewCode()
		{
			StringBuilder code = null;
			// Code is produced only when the enclosing collection view offers alternate content
			// views; otherwise the method returns null.
			if (GetParentOfType<ICollectionView>(this).HasAlternateContentViews())
			{
				code = new StringBuilder();
				((IGridElementContent)this).AddSwitchGridViewCode(
					InternalName.ViewSelectorVariableName(),
					GetParentOfType<ICollectionView>(this).GetAvailableContentViewOptions(),
					code);
			}

			// The null-conditional call turns the unset builder into a null result rather than an
			// empty string.
			return code?.ToString();
		}

		public override int GetHelpPageId() => 20120;

		/// <summary>
		/// Explicit implementation that hands the interface the node's own FormDesignerPart.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart => this.FormDesignerPart;
	}
}
