/*
 * Rewrites a grid's layout XML so that only the filter section matching this node's settings
 * remains. UpdateFiltersAbstractWebForm is the entry point: it drops or rewires clean-filter
 * action controls, then branches on whether a generic filter exists. Each branch deletes the
 * sections belonging to the other filter layouts and swaps placeholder tables or textblocks for
 * markup built from this node. That markup is built by GetAbstractWebForm or
 * GenerateTagsCollectionUserControlForm. Every edit works in place on the XmlNode it is given, so
 * the caller's document is changed directly.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Xml.XPath;
using System.Linq;
using LanviRa.Resources.WebPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition's first argument is the key that the methods below pass to GetInternalName,
	// such as "FilterTagsCollection" or "CleanFilters". The template after it carries either the
	// parent's or this node's internal name.
	[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	[MethodDefAttribute("FilterSummaryDeletedTag", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
	[ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.General, "FilterTagsUserControl_{ParentInternalName}", true)]
	[VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Private, "FilterTagsCollection_{ParentInternalName}", true)]
	[VariableDef("DeletedTag", VariableVisibilityType_Enum.Private, "DeletedTag_{ParentInternalName}", true)]
	[MethodDefAttribute("UpdateFilterSummary", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'UpdateFilterSummary({ParentInternalName})'", true)]
	[MethodDefAttribute("GridSearch", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'Search({ParentInternalName})'", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SearchButtonControl_{InternalName}", true)]
	[MethodDefAttribute("SubGridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.General, "'U_Search({ParentInternalName})'", true)]
	[VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Private, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
	[VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Private, "GenericFilter_{ParentInternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FilterContainerTable_{InternalName}", true)]
	[MethodDefAttribute("CleanFilters", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'CleanFilters({ParentInternalName})'", true)]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
	{
		// Concatenates the TextContent of every VariableNode child inside a single Parm tag. With
		// no variable children the result is just "<Parm>". Text from other kinds of child node is
		// ignored.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GetHiddenWebForm()
		{
			StringBuilder html = new StringBuilder();
			html.Append("<Parm");
			foreach (VariableNode variable in this.ChildNodes.OfType<VariableNode>())
			{
				html.Append(variable.TextContent);
			}
			html.Append(">");
			return html.ToString();
		}

		// Builds user-control markup whose TagValues and DeletedTag parameters are bound to this
		// node's renamed variables. Each variable name gets a leading "&", which marks it as a
		// variable reference.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateTagsCollectionUserControlForm()
		{
			Dictionary<string, object> parms = new Dictionary<string, object> {
				{ "TagValues", string.Concat("&", this.GetInternalName("FilterTagsCollection")) },
				{ "DeletedTag", string.Concat("&", this.GetInternalName("DeletedTag")) }
			};
			return WebLayoutHelper.UserControl(this.Model, this.GetInternalName("FilterTagsUserControl"), "K2BTagsViewer", parms);
		}

		// When no clean-filter action is generated, its controls are removed before the layout
		// branch runs. When one is generated, they are rewired afterwards, and any control that
		// went away with a discarded section is found as null and skipped.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void UpdateFiltersAbstractWebForm(XmlNode gridLayoutDoc, WebFormPart webFormPart)
		{
			LayoutObject filterContext = (LayoutObject)FilterContext;
			if (!ShouldGenerateCleanFilterAction())
			{
				foreach (string filterButtonControlName in filterContext.CleanActionControlList)
				{
					gridLayoutDoc.Remove($".//*[@controlName='{filterButtonControlName.GetRenamedControlName(this)}']");
				}
			}
			if (filterContext.HasGenericFilter)
			{
				UpdateFiltersAbstractWebFormWithGenericFilterSupport(gridLayoutDoc, webFormPart);
			}
			else
			{
				UpdateFiltersAbstractWebFormWithNoGenericFilterSupport(gridLayoutDoc, webFormPart);
			}
			if (ShouldGenerateCleanFilterAction())
			{
				foreach (string filterButtonControlName in filterContext.CleanActionControlList)
				{
					XmlNode actionNode = gridLayoutDoc.SelectSingleNode($".//*[@controlName='{filterButtonControlName.GetRenamedControlName(this)}']");
					if (actionNode == null)
					{
						continue;
					}
					// A plain "action" element has its onClickEvent child set directly. Any other
					// element keeps its properties as an XML string inside
					// PATTERN_ELEMENT_CUSTOM_PROPERTIES. That string is parsed, the Value of the
					// Property named eventGX is replaced, and the string is written back. A
					// missing child or property throws.
					if (actionNode.Name == "action")
					{
						actionNode["onClickEvent"].InnerText = this.GetInternalName("CleanFilters");
					}
					else
					{
						XmlDocument auxiliaryDocument = new XmlDocument();
						auxiliaryDocument.LoadXml(actionNode["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].InnerText);
						auxiliaryDocument.SelectSingleNode("//Name[text() = 'eventGX']/parent::Property/Value").InnerText = this.GetInternalName("CleanFilters");
						actionNode["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].InnerText = auxiliaryDocument.OuterXml;
					}
				}
			}
		}

		// Each layout case deletes the sections of the other layouts and keeps only its own. Only
		// Combined and OnlyDetailed name an auxiliary container. That container is later replaced
		// with this node's generated form. Any other value leaves the name null, so the method
		// returns after handling the summary.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateFiltersAbstractWebFormWithGenericFilterSupport(XmlNode gridLayoutDoc, WebFormPart webFormPart)
		{
			string xmlAuxiliarySectionControlName = null;
			FilterLayoutEnum filtersLayout = GetFiltersLayout();
			switch (filtersLayout)
			{
				case FilterLayoutEnum.Combined:
					DeleteOnlyDetailedLayout(gridLayoutDoc);
					DeleteOnlyGenericLayout(gridLayoutDoc);
					DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
					UpdateGenericFilterVariableDefinition(gridLayoutDoc);
					xmlAuxiliarySectionControlName = "FiltersContainer_Combined";
					break;
				case FilterLayoutEnum.OnlyGenericFilter:
					DeleteOnlyDetailedLayout(gridLayoutDoc);
					DeleteCombinedFiltersLayout(gridLayoutDoc);
					DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
					UpdateGenericFilterVariableDefinition(gridLayoutDoc);
					break;
				case FilterLayoutEnum.OnlyDetailedFilter:
					DeleteOnlyGenericLayout(gridLayoutDoc);
					DeleteCombinedFiltersLayout(gridLayoutDoc);
					DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
					xmlAuxiliarySectionControlName = "FiltersContainer_OnlyDetailed";
					break;
				case FilterLayoutEnum.NoFilter:
					RemoveFilterGlobalContainerFromLayout(gridLayoutDoc);
					break;
				case FilterLayoutEnum.OnlyOffSectionFilter:
					DeleteCombinedFiltersLayout(gridLayoutDoc);
					DeleteOnlyDetailedLayout(gridLayoutDoc);
					DeleteOnlyGenericLayout(gridLayoutDoc);
					break;
			}
			// With no filter, all filter containers are already gone, so the summary textblock is
			// not touched.
			if (filtersLayout == FilterLayoutEnum.NoFilter)
			{
				return;
			}
			// With both summary and tags on, the summary textblock is swapped for the tags user
			// control. With summary on but tags off, the textblock stays as it is. With summary
			// off, it is removed.
			if (ShouldGenerateFilterSummary())
			{
				if (ShouldGenerateFilterSummaryTags())
				{
					XmlDocument webFormParsed = new XmlDocument();
					webFormParsed.LoadXml(GenerateTagsCollectionUserControlForm());
					// ImportNode is needed because a node parsed into a separate XmlDocument
					// cannot be inserted into another document. Inserting it without importing
					// throws ArgumentException.
					XmlNode serializedWebForm = gridLayoutDoc.OwnerDocument.ImportNode(webFormParsed.DocumentElement, true);
					XPathExpression.Compile($"//textblock[@controlName='{GetFilterSummaryContentControlName()}']").ReplaceWith(serializedWebForm, gridLayoutDoc);
				}
			}
			else
			{
				gridLayoutDoc.Remove($"//textblock[@controlName='{GetFilterSummaryContentControlName()}']");
			}
			if (string.IsNullOrEmpty(xmlAuxiliarySectionControlName))
			{
				return;
			}
			XmlDocument genericFilterParsed = new XmlDocument();
			genericFilterParsed.LoadXml(GetAbstractWebForm(webFormPart));
			XmlNode genericFilterSerialized = gridLayoutDoc.OwnerDocument.ImportNode(genericFilterParsed.DocumentElement, true);
			// The placeholder table, FiltersContainer_Combined or FiltersContainer_OnlyDetailed,
			// is swapped for the generated filter form.
			XPathExpression.Compile($"//table[@controlName=\"{xmlAuxiliarySectionControlName}\"]").ReplaceWith(genericFilterSerialized, gridLayoutDoc);
		}

		// Removes both the shared FiltersContainer table and the parent-specific global container.
		// For a parent named Grid1, the second XPath matches controlName
		// "LayoutDefined_FilterGlobalContainer_Grid1".
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RemoveFilterGlobalContainerFromLayout(XmlNode gridLayoutDoc)
		{
			gridLayoutDoc.Remove("//table[@controlName=\"FiltersContainer\"]");
			gridLayoutDoc.Remove($"//table[@controlName=\"LayoutDefined_FilterGlobalContainer_{this.ParentObject.InternalName}\"]");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateGenericFilterVariableDefinition(XmlNode xmlDocumentForm)
		{
			// Throws NullReferenceException if the layout has no data element bound to the
			// unrenamed &LanviRaGenericSearchField, so this runs only for layouts that keep the
			// generic search field.
			XmlNode node = xmlDocumentForm.SelectSingleNode("//data[@attribute='&LanviRaGenericSearchField']");
			// Rebinds the data element from the template's generic variable to this grid's renamed
			// one, written with a leading "&". Only a non-empty invite message is written, so
			// otherwise the element keeps whatever inviteMessage it already had.
			node.SetAttribute("attribute", string.Concat("&", this.GetInternalName("LanviRaGenericSearchField")));
			if (string.IsNullOrEmpty(GenericFilterInviteMessage))
			{
				return;
			}
			node.SetAttribute("inviteMessage", GenericFilterInviteMessage);
		}

		// Drops the OnlyDetailed layout table and its detailed-filters section for this parent.
		// Both are found by controlName suffixed with the parent's internal name.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DeleteOnlyDetailedLayout(XmlNode xmlDocumentForm)
		{
			xmlDocumentForm.Remove($"//table[@controlName=\"LayoutDefined_OnlyDetailedFilterLayout_{this.ParentObject.InternalName}\"]");
			xmlDocumentForm.Remove($"//section[@controlName='LayoutDefined_DetailedFiltersContainer_OnlyDetailed_{this.ParentObject.InternalName}']");
		}

		// Drops the OnlyGeneric layout table of this parent. That layout has no separate detailed
		// section to remove.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DeleteOnlyGenericLayout(XmlNode xmlDocumentForm)
		{
			xmlDocumentForm.Remove($"//table[@controlName=\"LayoutDefined_OnlyGenericFilterLayout_{this.ParentObject.InternalName}\"]");
		}

		// Drops the off-section filter layout table of this parent. It is used by every layout
		// case except OnlyOffSectionFilter and NoFilter.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DeleteOnlyOffSectionFiltersLayout(XmlNode xmlDocumentForm)
		{
			xmlDocumentForm.Remove($"//table[@controlName=\"LayoutDefined_OnlyOffSectionFilterLayout_{this.ParentObject.InternalName}\"]");
		}

		// Drops the Combined layout table and its detailed-filters section for this parent.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DeleteCombinedFiltersLayout(XmlNode xmlDocumentForm)
		{
			xmlDocumentForm.Remove($"//table[@controlName=\"LayoutDefined_CombinedFilterLayout_{this.ParentObject.InternalName}\"]");
			xmlDocumentForm.Remove($"//section[@controlName='LayoutDefined_DetailedFiltersContainer_Combined_{this.ParentObject.InternalName}']");
		}

		// Without a generic filter, the FiltersContainer placeholder is the only filter target. A
		// layout without it is rejected with a WebPanelDesignerException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateFiltersAbstractWebFormWithNoGenericFilterSupport(XmlNode gridLayoutDoc, WebFormPart webFormPart)
		{
			XPathExpression formFiltersContainerXPath = XPathExpression.Compile("//table[@controlName=\"FiltersContainer\"]");
			if (gridLayoutDoc.SelectNodes(formFiltersContainerXPath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("invalid option");
			}
			FiltersType_Enum filtersType = FiltersType();
			switch (filtersType)
			{
				// NoFilters and HiddenFilters remove the placeholder and, if present, the parent's
				// global container. HasCommonFilters swaps the placeholder for the generated
				// filter form. Any other type leaves the layout unchanged.
				case FiltersType_Enum.NoFilters:
				case FiltersType_Enum.HiddenFilters:
					formFiltersContainerXPath.Remove(gridLayoutDoc);
					XmlNode filterGlobalContainer = gridLayoutDoc.SelectSingleNode($"//table[@controlName=\"LayoutDefined_FilterGlobalContainer_{this.ParentObject.InternalName}\"]");
					if (filterGlobalContainer != null)
					{
						filterGlobalContainer.ParentNode.RemoveChild(filterGlobalContainer);
					}
					break;
				case FiltersType_Enum.HasCommonFilters:
					XmlDocument webFormParsed = new XmlDocument();
					webFormParsed.LoadXml(GetAbstractWebForm(webFormPart));
					XmlNode serializedWebForm = gridLayoutDoc.OwnerDocument.ImportNode(webFormParsed.DocumentElement, true);
					formFiltersContainerXPath.ReplaceWith(serializedWebForm, gridLayoutDoc);
					break;
			}
		}
	}
}
