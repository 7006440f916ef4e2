/*
 * Adapts a grid's abstract web form XML to this filters node, starting from
 * UpdateFiltersAbstractWebForm. First, if clean-filter actions are disabled, it removes those
 * controls. It then branches on whether the filter context supports a generic search field. In the
 * generic branch, the chosen layout decides which layout tables and sections are deleted, whether
 * the generic field is repointed, and which container receives this node's generated filter form.
 * The filter summary textblock is then kept, removed or given a tags viewer. Last, any remaining
 * clean-filter controls are bound to this node's CleanFilters event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns carry {ParentInternalName} or {InternalName}, so each grid gets its own
	// variables, controls and events; the methods below look these up through
	// GetVariableNameByReference, GetControlNameByReference and GetMethodNameByReference rather
	// than by literal names.
	[VariableDef("DeletedTag", VariableVisibilityType_Enum.Client, "DeletedTag_{ParentInternalName}", true)]
    [NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	[VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Client, "FilterTagsCollection_{ParentInternalName}", true)]
	[MethodDef("CleanFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "'CleanFilters({ParentInternalName})'", true)]
	[VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Client, "GenericFilter_{ParentInternalName}", true)]
    [ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BothSides, "FilterTagsUserControl_{ParentInternalName}", true)]
	[MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Server, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Server, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Server, "FilterContainerTable_{InternalName}", true)]
	[MethodDef("GridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "'Search({ParentInternalName})'", true)]
	[VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Client, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.OptionalSubmit, MethodVisibilityType_Enum.Server, "'U_Search({ParentInternalName})'", true)]
    [MethodDef("UpdateFilterSummary", MethodType_Enum.OptionalSubmit, MethodVisibilityType_Enum.Client, "'UpdateFilterSummary({ParentInternalName})'", true)]
    public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator,
            INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator,
            IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
	{
		#region Methods

		// Concatenates the hidden-form fragment of each VariableNode in Variables between two
		// newlines; with no such variables the result is just the two newlines.
		internal string GetHiddenWebForm()
		{
			StringBuilder content = new StringBuilder();

			content.Append(Environment.NewLine);
			foreach (VariableNode variable in Variables.OfType<VariableNode>())
			    content.Append(variable.GetHiddenWebForm());
            content.Append(Environment.NewLine);
		    return content.ToString();
		}

        // The "&" prefix makes each property refer to a form variable rather than a literal value.
        // The returned markup is later loaded into an XmlDocument, so it must be a single
        // well-formed root element.
        internal string GenerateTagsCollectionUserControlForm()
        {
            Dictionary<string, object> userControlProperties = new Dictionary<string, object>
            {
                { "TagValues", "&" + this.GetVariableNameByReference("FilterTagsCollection") },
                { "DeletedTag", "&" + this.GetVariableNameByReference("DeletedTag") },
            };
            return WebLayoutHelper.UserControl((KBModel)this.Model, this.GetControlNameByReference("FilterTagsUserControl"), "SELDAZOTagsViewer", userControlProperties);
        }

		internal void UpdateFiltersAbstractWebForm(XmlNode gridLayoutDoc, WebFormPart webFormPart)
		{
			// The filter context supplies both the list of clean-action control names and the
			// generic-filter flag that picks the branch below.
			LayoutObject filterContext = (LayoutObject)FilterContext.GetFilterContextControl();

			// Clean-action controls are dropped before the layout branches run. The rewiring loop
			// further down only runs in the opposite case, so each control is either removed or
			// rebound, never both.
			if (!this.ShouldGenerateCleanFilterAction())
			{
				// Names are resolved with ParentInternalName, so only this grid's copies of the
				// controls are matched.
				foreach (string cleanActionControlName in filterContext.CleanActionControlList)
					gridLayoutDoc.RemoveChild(".//*[@controlName='" + WebLayoutHelper.GetControlName(cleanActionControlName, this.ParentInternalName) + "']");
			}

			if (!filterContext.HasGenericFilterSupport())
				UpdateFiltersAbstractWebFormWithNoGenericFilterSupport(gridLayoutDoc, webFormPart);
			else
                UpdateFiltersAbstractWebFormWithGenericFilterSupport(gridLayoutDoc, webFormPart);

			// Runs after the layout branches, so it works on the final, pruned tree.
			if (this.ShouldGenerateCleanFilterAction())
			{
				foreach (string cleanActionControlName in filterContext.CleanActionControlList)
				{
					XmlNode control = gridLayoutDoc.FindItemByXPath(".//*[@controlName='" + WebLayoutHelper.GetControlName(cleanActionControlName, this.ParentInternalName) + "']");
                    // Controls not found, for example because they sat in a deleted layout
                    // variant, are skipped without error.
                    if (control != null)
                    {
                        // Action elements keep their event in onClickEvent. Other elements keep it
                        // inside an XML string in PATTERN_ELEMENT_CUSTOM_PROPERTIES, which is
                        // parsed, has the Value of its eventGX property replaced, and is written
                        // back as a string.
                        if (control.Name == "action")
                            control.Attributes["onClickEvent"].Value = this.GetMethodNameByReference("CleanFilters");
                        else
                        {
                            XmlDocument document = new XmlDocument();
                            document.InnerXml = control.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                            document.FindItemByXPath("//Name[text() = 'eventGX']/parent::Property/Value").InnerText = this.GetMethodNameByReference("CleanFilters");
                            control.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = document.InnerXml;
                        }
                    }
				}
			}
		}

        // Every layout variant starts out present in the template; each case deletes the variants
        // it does not use, so only the selected one survives.
        private void UpdateFiltersAbstractWebFormWithGenericFilterSupport(XmlNode gridLayoutDoc, WebFormPart webFormPart)
        {
            //Filters Layout Locations
            string LayoutCombined = "FiltersContainer_Combined";
            string LayoutOnlyDetailed = "FiltersContainer_OnlyDetailed";
            // Stays null for None, OnlyGeneric and OnlyOffSection, so no detailed filter form is
            // imported in those layouts.
            string filtersContainer = null;
            FilterLayoutEnum layoutEnum = this.GetFiltersLayout();
            XmlDocument document;
            XmlNode nodoRef, nodo;
            switch (layoutEnum)
			{
				// Removes the whole global filter container; the summary step below is skipped for
				// this layout.
				case FilterLayoutEnum.None: 
					RemoveFilterGlobalContainerFromLayout(gridLayoutDoc);
					break;

                case FilterLayoutEnum.OnlyGeneric:
                    DeleteOnlyDetailedLayout(gridLayoutDoc);
                    DeleteCombinedFiltersLayout(gridLayoutDoc);
                    DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
                    // OnlyGeneric and Combined keep the generic search box, so its data element
                    // must point at this grid's variable.
                    UpdateGenericFilterVariableDefinition(gridLayoutDoc);  
					break;

                case FilterLayoutEnum.OnlyDetailed:
					DeleteOnlyGenericLayout(gridLayoutDoc);
                    DeleteCombinedFiltersLayout(gridLayoutDoc);
                    DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
                    filtersContainer = LayoutOnlyDetailed;
					break;

                case FilterLayoutEnum.Combined:
                    DeleteOnlyDetailedLayout(gridLayoutDoc);
                    DeleteOnlyGenericLayout(gridLayoutDoc);
                    DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
                    UpdateGenericFilterVariableDefinition(gridLayoutDoc);
                    filtersContainer = LayoutCombined;
					break;

				case FilterLayoutEnum.OnlyOffSection: 
                    DeleteCombinedFiltersLayout(gridLayoutDoc);
                    DeleteOnlyDetailedLayout(gridLayoutDoc);
                    DeleteOnlyGenericLayout(gridLayoutDoc);
					break;
            }

            // The summary textblock is kept only when a summary is wanted. When tags are also
            // wanted, the textblock gets the tags viewer; otherwise it is left as it is.
            if (layoutEnum != FilterLayoutEnum.None)
            {
                if (ShouldGenerateFilterSummary())
                {
                    if (ShouldGenerateFilterSummaryTags())
                    {
                        document = new XmlDocument();
                        document.InnerXml = this.GenerateTagsCollectionUserControlForm();
                        // ImportNode is required because a node created by another XmlDocument
                        // cannot be inserted into gridLayoutDoc's document directly.
                        nodoRef = gridLayoutDoc.OwnerDocument.ImportNode(document.FirstChild, true);
                        OnlyUpdateNodeWithNoAttributesAndNoStaticContent(XPathExpression.Compile("//textblock[@controlName='" + GetFilterSummaryContentControlName() + "']"), nodoRef, gridLayoutDoc);
                    }
                }
                else
                    gridLayoutDoc.RemoveChild("//textblock[@controlName='" + GetFilterSummaryContentControlName() + "']");

                // Fills the surviving detailed or combined container with this node's own
                // generated filter form.
                if (!string.IsNullOrEmpty(filtersContainer))
                {
                    document = new XmlDocument();
                    document.InnerXml = GetAbstractWebForm(webFormPart);
                    nodo = gridLayoutDoc.OwnerDocument.ImportNode(document.FirstChild, true);
                    OnlyUpdateNodeWithNoAttributesAndNoStaticContent(XPathExpression.Compile("//table[@controlName=\"" + filtersContainer + "\"]"), nodo, gridLayoutDoc);
                }
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveFilterGlobalContainerFromLayout(XmlNode gridLayoutDoc)
        {
            // Removes both the shared FiltersContainer table and this node's Id-suffixed global
            // container.
            gridLayoutDoc.RemoveChild("//table[@controlName=\"FiltersContainer\"]");
            gridLayoutDoc.RemoveChild("//table[@controlName=\"LayoutDefined_FilterGlobalContainer_" + this.Id + "\"]");
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateGenericFilterVariableDefinition(XmlNode xmlDocumentForm)
        {
            // The layout template names the field with the literal
            // &LanviRaGenericSearchField. It is repointed to this grid's own variable, which
            // the VariableDef gives as GenericFilter_{ParentInternalName}.
            XmlNode nodoRef = xmlDocumentForm.FindItemByXPath("//data[@attribute='&LanviRaGenericSearchField']");
            nodoRef.UpdatePropertyValue("attribute", "&" + this.GetVariableNameByReference("LanviRaGenericSearchField"));
            // The invite message is written only when one is set; otherwise the template's own
            // value is kept.
            if (!string.IsNullOrEmpty(this.GenericFilterInviteMessage))
                nodoRef.AddOrUpdatePropertyValue("inviteMessage", this.GenericFilterInviteMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteOnlyDetailedLayout(XmlNode xmlDocumentForm)
        {
            // The Id suffix ties LayoutDefined_* controls to this node, so other nodes' layouts in
            // the same form are left alone.
            xmlDocumentForm.RemoveChild("//table[@controlName=\"LayoutDefined_OnlyDetailedFilterLayout_" + this.Id + "\"]");
            xmlDocumentForm.RemoveChild("//section[@controlName='LayoutDefined_DetailedFiltersContainer_OnlyDetailed_" + this.Id + "']");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteOnlyGenericLayout(XmlNode xmlDocumentForm)
        {
            xmlDocumentForm.RemoveChild("//table[@controlName=\"LayoutDefined_OnlyGenericFilterLayout_" + this.Id + "\"]");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteOnlyOffSectionFiltersLayout(XmlNode xmlDocumentForm)
        {
            xmlDocumentForm.RemoveChild("//table[@controlName=\"LayoutDefined_OnlyOffSectionFilterLayout_" + this.Id + "\"]");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteCombinedFiltersLayout(XmlNode xmlDocumentForm)
        {
            xmlDocumentForm.RemoveChild("//table[@controlName=\"LayoutDefined_CombinedFilterLayout_" + this.Id + "\"]");
            xmlDocumentForm.RemoveChild("//section[@controlName='LayoutDefined_DetailedFiltersContainer_Combined_" + this.Id + "']");
        }

        // Used when the filter context has no generic-filter support; the layout depends only on
        // the filters type.
        private void UpdateFiltersAbstractWebFormWithNoGenericFilterSupport(XmlNode gridLayoutDoc, WebFormPart webFormPart)
		{
            XPathExpression filtersContainerExpression = XPathExpression.Compile("//table[@controlName=\"FiltersContainer\"]");
			XmlNode nodoRef;
			XmlDocument document;

            // A template without a FiltersContainer table fails here with a designer exception
            // instead of silently producing a form without filters.
            if (gridLayoutDoc.SelectNodes(filtersContainerExpression.Expression).Count == 0)
                throw new WebPanelDesignerException(Messages.FiltersContainerNotFound);

            FiltersType_Enum filtersType = this.FiltersType();

			switch (filtersType)
            {
                case FiltersType_Enum.NoFilters:
                case FiltersType_Enum.HiddenFilters:
                    // NoFilters and HiddenFilters both drop the visible container. The Id-suffixed
                    // global container is removed only if it exists, hence the null check.
                    RemoveNode(filtersContainerExpression, gridLayoutDoc);
                    nodoRef = gridLayoutDoc.FindItemByXPath("//table[@controlName=\"LayoutDefined_FilterGlobalContainer_" + this.Id + "\"]");
                    if (nodoRef != null)
                        nodoRef.ParentNode.RemoveChild(nodoRef);
					break;
                case FiltersType_Enum.HasCommonFilters:
					document = new XmlDocument();
					document.InnerXml = GetAbstractWebForm(webFormPart);
                    nodoRef = gridLayoutDoc.OwnerDocument.ImportNode(document.FirstChild, true);
                    // HasCommonFilters fills the container with the generated filter form,
                    // imported into the layout's document first.
                    OnlyUpdateNodeWithNoAttributesAndNoStaticContent(filtersContainerExpression, nodoRef, gridLayoutDoc);
					break;
			}
		}
		#endregion
	}
}
