/*
 * Loads a catalogue of predefined layout options from an XML file once, when the class is first
 * initialized, and applies a chosen option to a web form designer tree. ApplyOption reads the
 * interaction kind from the wizard result, finds the option by name in the matching list and
 * passes it to the list, detail, edit or wizard builder. Each builder first generates grid,
 * attribute or wizard nodes, mostly through InstanceNodeCreationService, and then adjusts titles,
 * layouts, filters, ordering and rules according to the option's flags. All metadata lives in a
 * static field shared by every instance, so the accessor methods hand out the same lists each
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Utils;
using LanviRa.Utils.PredefinedOptionsWizard;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard
{
    /// <summary>
    /// Instances have no fields of their own. Every method reads the static metadata or works on
    /// the nodes passed in, so any two instances behave the same.
    /// </summary>
    public sealed class PELRETECPredefinedOptionGenerator
    {
        public PELRETECPredefinedOptionGenerator()
        {
        }

        private static readonly PELRETECPredefinedOptionGenerator m_predefinedOptionGenerator = null;

        private const string predefinedOptionsMetadataFileName = @"PELRETECPredefinedOptionsMetadata.xml";

        /// <summary>
        /// Resolves to
        /// ToolsDirectory\PredefinedOptionsMetadata\PELRETECPredefinedOptionsMetadata.xml.
        /// PreviewImagePath looks for images in the same folder.
        /// </summary>
        static readonly string PredefinedOptionsMetadataPath = Path.Combine(Constants.ToolsDirectory, @"PredefinedOptionsMetadata", predefinedOptionsMetadataFileName);
        /// <summary>
        /// Static field initializers run in textual order, so this must stay below
        /// PredefinedOptionsMetadataPath, or LoadMetadata would receive a null path. The file is
        /// read once, and any failure surfaces as a TypeInitializationException on first use of the
        /// class.
        /// </summary>
        private static readonly PELRETECPredefinedOptionMetadata Metadata = LoadMetadata();

        /// <summary>
        /// Deserializes the whole file in one pass and catches nothing, so a missing file or
        /// malformed XML propagates out of the static initializer.
        /// </summary>
        static PELRETECPredefinedOptionMetadata LoadMetadata()
        {
            PELRETECPredefinedOptionMetadata metadata = null;
            XmlSerializer ser = new XmlSerializer(typeof(PELRETECPredefinedOptionMetadata));

            using (TextReader reader = new StreamReader(PredefinedOptionsMetadataPath))
            {
                metadata = (PELRETECPredefinedOptionMetadata)ser.Deserialize(reader);
            }

            return metadata;
        }

        /// <summary>
        /// The backing field is readonly and initialized to null, so every access returns a freshly
        /// created instance. That is harmless because instances carry no state.
        /// </summary>
        public static PELRETECPredefinedOptionGenerator OptionGenerator
        {
            get
            {
                if (m_predefinedOptionGenerator == null)
                {
                    return new PELRETECPredefinedOptionGenerator();
                }

                return m_predefinedOptionGenerator;
            }
        }

        /// <summary>
        /// This and the next accessors return the shared lists from the static metadata, not
        /// copies. A caller that adds or removes entries changes what every later caller and
        /// ApplyOption see.
        /// </summary>
        public List<ListPredefinedOptionMetadata> ListPredefinedOptions()
        {
            return PELRETECPredefinedOptionGenerator.Metadata.ListPredefinedOptionMetadata;
        }

        public List<DetailPredefinedOptionMetadata> DetailPredefinedOptions()
        {
            return PELRETECPredefinedOptionGenerator.Metadata.DetailPredefinedOptionMetadata;
        }

        public List<EditDataPredefinedOptionMetadata> EditDataPredefinedOptions()
        {
            return PELRETECPredefinedOptionGenerator.Metadata.EditPredefinedOptionMetadata;
        }

        public List<WizardPredefinedOptionMetadata> WizardPredefinedOptions()
        {
            return PELRETECPredefinedOptionGenerator.Metadata.WizardPredefinedOptionMetadata;
        }

        public List<PELRETECInteraction> InteractionsToShow()
        {
            return PELRETECPredefinedOptionGenerator.Metadata.PELRETECInteraction;
        }

        /// <summary>
        /// The designer's root element must be a WebFormNode, or the cast throws. Names are
        /// compared with ordinal, case-sensitive equality, and Find takes the first match if names
        /// repeat. An unknown code, or an interaction other than the four handled, leaves the form
        /// untouched without any error.
        /// </summary>
        public void ApplyOption(string optionCode, PELRETECResult result, FormDesignerPart fdPart)
        {
            WebFormNode webFormNode = (WebFormNode)fdPart.RootElement;

            if (result.Interaction == InteractionType.List)
            {
                var listPredefinedOption = ListPredefinedOptions().Find(po => po.Name == optionCode);
                if (listPredefinedOption != null)
                {
                    ApplyListOption(listPredefinedOption, result.BaseObject, webFormNode);
                }
            }
            else if (result.Interaction == InteractionType.Detail)
            {
                var detailPredefinedOption = DetailPredefinedOptions().Find(po => po.Name == optionCode);
                if (detailPredefinedOption != null)
                {
                    ApplyDetailOption(detailPredefinedOption, result.BaseObject, webFormNode);
                }
            }
            else if (result.Interaction == InteractionType.Edit)
            {
                var editPredefinedOption = EditDataPredefinedOptions().Find(po => po.Name == optionCode);
                if (editPredefinedOption != null)
                {
                    ApplyEditDataOption(editPredefinedOption, result.BaseObject, webFormNode);
                }
            }
            else if (result.Interaction == InteractionType.Wizard)
            {
                var wizardPredefinedOption = WizardPredefinedOptions().Find(po => po.Name == optionCode);
                if (wizardPredefinedOption != null)
                {
                    ApplyWizardOption(wizardPredefinedOption, result.BaseObject, webFormNode);
                }
            }
        }

        /// <summary>
        /// Grid generation must run first, because every later step works on the grid node that
        /// GetBaseGridNode finds afterwards. The metadata flags are then applied one after another,
        /// and each flag that is absent or false leaves the generated grid as it was.
        /// </summary>
        private void ApplyListOption(ListPredefinedOptionMetadata predefinedOption, KBObject baseObject, WebFormNode webFormNode)
        {
            DynamicLayoutDefinition dynamicLayoutDefinition = GetDynamicLayoutDefinition(predefinedOption.DynamicLayoutQualifiedName, webFormNode.Model);

            InstanceNodeCreationService.GenerateGridStructure(webFormNode, GetDataSource(baseObject), baseObject, GridFieldsType.Attribute, predefinedOption.GridControlRender, dynamicLayoutDefinition);

            BaseGridNode gridNode = GetBaseGridNode(webFormNode);

            if (predefinedOption.WebPanelBasicLayoutQualifiedName != null)
            {
                SetBasicLayout(webFormNode, predefinedOption.WebPanelBasicLayoutQualifiedName);
            }

            // Keeps the grid layout object so the selection summary step can reuse it. It stays
            // null when no grid layout name is given or the name matches no web panel, and then no
            // summary render is added.
            KBObject gridResponsiveLayoutObject = null;

            if (predefinedOption.GridBasicLayoutQualifiedName != null)
            {
                gridResponsiveLayoutObject = SetBasicLayout(gridNode, predefinedOption.GridBasicLayoutQualifiedName);
            }

            // In card mode the description becomes the grid's title and the form title is left
            // alone. Otherwise the form gets the title. Example: with description "Customer" and
            // GenerateInsideCard true, gridNode.Title becomes "Customer".
            if (predefinedOption.GenerateInsideCard == true)
            {
                SetGridAsCard(gridNode, baseObject, predefinedOption);
            }
            else
            {
                webFormNode.Title = baseObject.Description;
            }

            // Overrides the grid's setting only when the metadata supplies a value. Otherwise
            // whatever generation produced is kept.
            if (predefinedOption.GenerateGridSettings != null)
            {
                gridNode.GenerateGridSettings = predefinedOption.GenerateGridSettings.Value;
            }

            // Horizontal scrolling is set on the columns node and only for a plain GridNode; other
            // BaseGridNode kinds skip this step.
            if (predefinedOption.SetHorizontalScroll == true && gridNode is GridNode)
            {
                (gridNode as GridNode).GetChildByType<GridColumnsNode>().HorizontalScroll = HorizontalScrollEnum.Scroll;
            }

            // A selection summary depends on row selection. HasSelectionSummary does nothing
            // unless HasRowSelection is also true.
            if (predefinedOption.HasRowSelection == true)
            {
                gridNode.ForceMultirow = true;

                if (predefinedOption.HasSelectionSummary == true)
                {
                    gridNode.GenerateSelectionSummary = true;
                    AddSelectionSummaryRender(gridNode, gridResponsiveLayoutObject);
                }
            }

            if (predefinedOption.RemoveDetailedFilters == true)
            {
                RemoveDetailedFilters(gridNode);
            }

            if (predefinedOption.RemoveGenericFilter == true)
            {
                RemoveGenericFilter(gridNode);
            }

            // Default keeps the ordering that grid generation produced.
            if (predefinedOption.SortOnlyBy != ListPredefinedOptionMetadata.SortOnlyByValue.Default)
            {
                SetSortOnlyBy(gridNode, baseObject, predefinedOption.SortOnlyBy);
            }

            if (predefinedOption.DisablePaging)
            {
                DisableGridPaging(gridNode);
            }
        }

        /// <summary>
        /// Acts only when the grid exposes content page properties, and sets Page to 0 there.
        /// </summary>
        private void DisableGridPaging(BaseGridNode gridNode)
        {
            if (gridNode.GetContentPageProperties() != null)
            {
                gridNode.GetContentPageProperties().Page = 0;
            }
        }

        /// <summary>
        /// Only transaction base objects are handled; for any other kind the grid's orders stay
        /// unchanged. For a transaction, existing orders are removed first, so the grid ends with
        /// at most one order. Any SortOnlyBy value other than the two handled below leaves it with
        /// none.
        /// </summary>
        private void SetSortOnlyBy(BaseGridNode gridNode, KBObject baseObject, ListPredefinedOptionMetadata.SortOnlyByValue sortOnlyBy)
        {
            // Appends a single-attribute order to ordersNode. It uses the designer part of the
            // grid captured from the enclosing method.
            void AddOrderBy(OrdersNode ordersNode, Artech.Genexus.Common.Parts.TransactionAttribute trnAtt, OrderDirection_Enum direction)
            {
                SimpleOrderNode orderNode = new SimpleOrderNode(ordersNode, gridNode.FormDesignerPart)
                {
                    Attribute = new KBObjectReference(trnAtt.Attribute),
                    Direction = direction
                };

                ordersNode.AddNewChild(orderNode);
            }

            if (baseObject is Artech.Genexus.Common.Objects.Transaction)
            {
                Artech.Genexus.Common.Objects.Transaction trn = baseObject as Artech.Genexus.Common.Objects.Transaction;

                OrdersNode ordersNode = gridNode.GetChildByType<OrdersNode>();
                if (ordersNode == null)
                {
                    ordersNode = new OrdersNode(gridNode, gridNode.FormDesignerPart);
                    gridNode.AddNewChild(ordersNode);
                }
                else
                {
                    ordersNode.Children.Clear();
                }

                // Sorts ascending by the root level's description attribute. If the transaction
                // defines none, the orders node stays empty after clearing.
                if (sortOnlyBy == ListPredefinedOptionMetadata.SortOnlyByValue.DAAscending)
                {
                    Artech.Genexus.Common.Parts.TransactionAttribute descriptionAttribute = trn.Structure.Root.DescriptionAttribute;

                    if (descriptionAttribute != null)
                    {
                        AddOrderBy(ordersNode, descriptionAttribute, OrderDirection_Enum.Ascending);
                    }
                }
                else if (sortOnlyBy == ListPredefinedOptionMetadata.SortOnlyByValue.NewestFirst)
                {
                    // With no root-level attribute of a time-based type, the orders node stays
                    // empty. When there are several, the earliest one in structure order is used.
                    Artech.Genexus.Common.Parts.TransactionAttribute timeBasedAttribute = trn.Structure.Root.Attributes.FirstOrDefault(att => Jalnora.SELDAZO.Common.Helpers.Helpers.IsTimeBasedTypedObject(att.Attribute));
                    if (timeBasedAttribute != null)
                    {
                        AddOrderBy(ordersNode, timeBasedAttribute, OrderDirection_Enum.Descending);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every detailed filter child but keeps the filters node and its generic filter
        /// flag. A grid without a filters node is left as is.
        /// </summary>
        private void RemoveDetailedFilters(BaseGridNode gridNode)
        {
            FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
            filtersNode?.Children.Clear();
        }

        /// <summary>
        /// Turns off only the generic filter; detailed filter children stay in place. Without a
        /// filters node nothing changes.
        /// </summary>
        private void RemoveGenericFilter(BaseGridNode gridNode)
        {
            FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
            if (filtersNode != null)
            {
                filtersNode.IncludeGenericFilter = false;
            }
        }

        private void AddSelectionSummaryRender(BaseGridNode gridNode, KBObject layoutObject)
        {
            // Without a grid layout object no selection summary render is added.
            if (layoutObject == null)
            {
                return;
            }
            // The layout definition is fetched from LayoutObjectCache by the object's key. If the
            // cache yields nothing, the summary is skipped.
            LayoutObject layoutDefinition = LayoutObjectCache.GetLayoutObject(layoutObject.Key, gridNode.Model);
            if (layoutDefinition != null)
            {
                GridActionsService.GenerateSelectionSummary(layoutDefinition, gridNode);
            }
        }

        /// <summary>
        /// The collapsible setting is copied from the metadata as it stands, so a false value
        /// explicitly turns collapsing off.
        /// </summary>
        private void SetGridAsCard(BaseGridNode gridNode, KBObject baseObject, ListPredefinedOptionMetadata predefinedOption)
        {
            gridNode.Title = baseObject.Description;
            gridNode.Collapsible = predefinedOption.CollapsibleCard;
        }

        /// <summary>
        /// Looks up a web panel by qualified name in the form's model and makes it the form's
        /// responsive layout. A name matching nothing leaves the current layout in place.
        /// </summary>
        private void SetBasicLayout(WebFormNode webForm, string basicLayoutQualifiedName)
        {
            KBObject basicLayoutDescriptor = KBObject.Get(webForm.FormDesignerPart.Model, ObjClass.WebPanel, new QualifiedName(basicLayoutQualifiedName));
            if (basicLayoutDescriptor != null)
            {
                webForm.ResponsiveLayoutObject = new KBObjectReference(basicLayoutDescriptor);
            }
        }

        /// <summary>
        /// Does the same lookup as the form overload, but for the grid. It returns the object
        /// found, or null, so ApplyListOption can pass it on to AddSelectionSummaryRender.
        /// </summary>
        private KBObject SetBasicLayout(BaseGridNode gridNode, string basicLayoutQualifiedName)
        {
            KBObject basicLayoutDescriptor = KBObject.Get(gridNode.FormDesignerPart.Model, ObjClass.WebPanel, new QualifiedName(basicLayoutQualifiedName));
            if (basicLayoutDescriptor != null)
            {
                gridNode.ResponsiveLayoutObject = new KBObjectReference(basicLayoutDescriptor);
            }

            return basicLayoutDescriptor;
        }

        /// <summary>
        /// Relies on GenerateGridStructure having already placed a grid under the form.
        /// </summary>
        private BaseGridNode GetBaseGridNode(WebFormNode webFormNode)
        {
            return webFormNode.GetChildByType<BaseGridNode>();
        }

        /// <summary>
        /// Builds a detail view of the base object's attributes, optionally as a card. It turns the
        /// panel into a web component when asked, and gives transaction-based panels a parm rule
        /// for the primary key.
        /// </summary>
        private void ApplyDetailOption(DetailPredefinedOptionMetadata predefinedOption, KBObject baseObject, WebFormNode webFormNode)
        {
            DynamicLayoutDefinition dynamicLayoutDefinition = GetDynamicLayoutDefinition(predefinedOption.DynamicLayoutQualifiedName, webFormNode.FormDesignerPart.Model);
            Datasource_Enum datasource = GetDataSource(baseObject);

            // Attributes are generated straight into the form by default. A separate
            // AttributesNode is added as the target only when a card is wanted and a dynamic
            // layout was found.
            BaseDesignerNode attributesDesignerNode = webFormNode;
            if (predefinedOption.GenerateInsideCard == true && dynamicLayoutDefinition != null)
            {
                AttributesNode cardAttsNode = new AttributesNode(webFormNode, webFormNode.FormDesignerPart) { };
                webFormNode.AddNewChild(cardAttsNode);
                attributesDesignerNode = cardAttsNode;
            }

            // The boolean argument is true exactly when no dynamic layout definition was resolved.
            InstanceNodeCreationService.GenerateAttributesStructure(attributesDesignerNode, GetDataSource(baseObject), baseObject, GridFieldsType.Attribute, dynamicLayoutDefinition == null, dynamicLayoutDefinition);

            // Looks the attributes node up again under the form, so the card settings below apply
            // whichever target was used. In card mode without a dynamic layout, they still apply
            // to whatever AttributesNode generation left.
            AttributesNode attsNode = GetAttributesNode(webFormNode);

            if (predefinedOption.GenerateInsideCard == true)
            {
                SetDetailAsCard(attsNode, baseObject, predefinedOption);
            }

            if (predefinedOption.SetAsWebComponent == true)
            {
                // Marks the web panel as a web component by setting its WEB_COMP property to
                // "Yes".
                webFormNode.KBObject.SetPropertyValue("WEB_COMP", "Yes");
            }

            // Runs whenever GetDataSource reports Transaction. That includes base objects of
            // unknown kind, because GetDataSource maps NoDatasource to Transaction.
            if (datasource == Datasource_Enum.Transaction)
            {
                SetParmRule(webFormNode.KBObject as Artech.Genexus.Common.Objects.WebPanel, baseObject as Artech.Genexus.Common.Objects.Transaction);
            }
        }

        /// <summary>
        /// Adds a parm rule only if the rules have none, with one In parameter per root-level
        /// primary key attribute in key order. Example: keys CustId and BranchId with existing
        /// rules "noaccept(&amp;X);" give "parm(In:CustId,In:BranchId);", a newline, and then the
        /// old rules. Empty rules are replaced by the parm line alone.
        /// </summary>
        private void SetParmRule(Artech.Genexus.Common.Objects.WebPanel webPanel, Artech.Genexus.Common.Objects.Transaction transaction)
        {
            string source = webPanel.Rules.Source;

            if (!ParametersHelper.HasParmRule(source))
            {
                string parmRuleText = "parm(" + string.Join(",", transaction.Structure.Root.PrimaryKey.Select(pk => "In:" + pk.Name)) + ");";
                if (String.IsNullOrEmpty(source))
                {
                    source = parmRuleText;
                }
                else
                {
                    source = parmRuleText + Environment.NewLine + source;
                }

                webPanel.Rules.Source = source;
            }
        }

        /// <summary>
        /// The collapsible value from the metadata is copied as it stands, as in the list card.
        /// </summary>
        private void SetDetailAsCard(AttributesNode attsNode, KBObject baseObject, DetailPredefinedOptionMetadata predefinedOption)
        {
            attsNode.Title = baseObject.Description;
            attsNode.Collapsible = predefinedOption.CollapsibleCard;
        }

        /// <summary>
        /// Generation always targets the form itself, with the flag set to true and no dynamic
        /// layout, whatever the option says. Only VariableNode entries directly under the
        /// attributes node are made editable; nested ones are not visited.
        /// </summary>
        public void ApplyEditDataOption(EditDataPredefinedOptionMetadata predefinedOption, KBObject baseObject, WebFormNode webFormNode)
        {
            InstanceNodeCreationService.GenerateAttributesStructure(webFormNode, GetDataSource(baseObject), baseObject, GridFieldsType.Attribute, true, null);
            AttributesNode attsNode = GetAttributesNode(webFormNode);

            foreach (VariableNode variableNode in attsNode.Children.OfType<VariableNode>())
            {
                variableNode.Readonly = false;
            }

            // Collapsible is only ever set to true here. A false or absent metadata value leaves
            // the generated setting, unlike the list and detail cards, which copy the value.
            if (predefinedOption.GenerateInsideCard == true)
            {
                attsNode.Title = baseObject.Description;
                if (predefinedOption.CollapsibleCard == true)
                {
                    attsNode.Collapsible = true;
                }
            }
            else
            {
                webFormNode.Title = baseObject.Description;
            }

            // Both actions are appended after the generated fields, Enter first and then Cancel.
            // Enter starts a new row, and Cancel gets the Button_Standard class.
            ActionNode eventAction = new ActionNode(attsNode, attsNode.FormDesignerPart) { Caption = "GX_BtnEnter", Tooltip = "GX_BtnEnter", ElementRelativePosition = ElementRelativePositionEnum.NewRow };
            ActionNode cancelAction = new ActionNode(attsNode, attsNode.FormDesignerPart) { Caption = "GX_BtnCancel", Tooltip = "GX_BtnCancel", Theme = new ObjectDesigner.Types.ClassType(attsNode.Model, "Button_Standard") };

            attsNode.AddNewChild(eventAction);
            attsNode.AddNewChild(cancelAction);
        }

        /// <summary>
        /// Adds a wizard main node and an empty steps node beneath it, with no steps generated. The
        /// base object is referenced as the wizard's SDT whatever its kind.
        /// </summary>
        public void ApplyWizardOption(WizardPredefinedOptionMetadata predefinedOption, KBObject baseObject, WebFormNode webFormNode)
        {
            WizardMainNode wizardMain = new WizardMainNode(webFormNode, webFormNode.FormDesignerPart);
            webFormNode.AddNewChild(wizardMain);

            wizardMain.SDT = new KBObjectReference(baseObject);

            WizardStepsNode wizardSteps = new WizardStepsNode(wizardMain, wizardMain.FormDesignerPart);
            wizardMain.AddNewChild(wizardSteps);

            if (predefinedOption.GenerateInsideCard == true)
            {
                wizardMain.Title = baseObject.Description;
                if (predefinedOption.CollapsibleCard == true)
                {
                    wizardMain.Collapsible = true;
                }
            }
            else
            {
                webFormNode.Title = baseObject.Description;
            }
        }

        private AttributesNode GetAttributesNode(WebFormNode webFormNode)
        {
            return webFormNode.GetChildByType<AttributesNode>();
        }

        /// <summary>
        /// Returns null when no name is given or no web panel has that name. Otherwise it derives
        /// the definition for the web panel designer's dynamic layout entry point.
        /// </summary>
        private DynamicLayoutDefinition GetDynamicLayoutDefinition(string dinamiclayoutQualifiedName, KBModel model)
        {
            if (dinamiclayoutQualifiedName != null)
            {
                KBObject KBObject_DynMap = KBObject.Get(model, ObjClass.WebPanel, new QualifiedName(dinamiclayoutQualifiedName));
                if (KBObject_DynMap != null)
                {
                    return DynamicLayoutFinderHelper.GetDynamicLayoutDefinitionFromDynamicLayoutObject(KBObject_DynMap, Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerDynamicLayoutEntryPoint._Id);
                }
            }
            return null;
        }

        /// <summary>
        /// GenericAttributes on a transaction maps to ModeMember, and every other field type maps
        /// to Transaction. Unknown object kinds give NoDatasource.
        /// </summary>
        public static Datasource_Enum GetDataSourceEnum(KBObject kbObject, GridFieldsType fieldsType)
        {
            switch (kbObject)
            {
                case Transaction trn:
                    if (fieldsType == GridFieldsType.GenericAttributes)
                    {
                        return Datasource_Enum.ModeMember;
                    }

                    return Datasource_Enum.Transaction;

                case DataProvider _:
                    return Datasource_Enum.DataProvider;

                case SDT _:
                    return Datasource_Enum.SDT;

                case Procedure _:
                    return Datasource_Enum.Procedure;

                default:
                    return Datasource_Enum.NoDatasource;
            }
        }

        /// <summary>
        /// NoDatasource is mapped to Transaction, so the generation services always receive a
        /// concrete datasource.
        /// </summary>
        private Datasource_Enum GetDataSource(KBObject baseObject)
        {
            // Always asks with GridFieldsType.Attribute, so ModeMember is never produced here. For
            // example, a transaction yields Transaction and a procedure yields Procedure.
            Datasource_Enum dataSourceEnum = GetDataSourceEnum(baseObject, GridFieldsType.Attribute);

            if (dataSourceEnum == Datasource_Enum.NoDatasource)
            {
                return Datasource_Enum.Transaction;
            }

            return dataSourceEnum;
        }
    }

    #region XMLSerialization
    /// <summary>
    /// Each list is read from a wrapper element holding repeated item elements. Because the fields
    /// start as empty lists, a section missing from the file gives an empty list rather than null.
    /// </summary>
    [XmlRoot("PELRETECPredefinedOptionMetadata")]
    public class PELRETECPredefinedOptionMetadata
    {
        [XmlArray("PELRETECInteractions")]
        [XmlArrayItem("PELRETECInteraction")]
        public List<PELRETECInteraction> PELRETECInteraction = new List<PELRETECInteraction>();

        [XmlArray("ListPredefinedOptionsMetadata")]
        [XmlArrayItem("ListPredefinedOptionMetadata")]
        public List<ListPredefinedOptionMetadata> ListPredefinedOptionMetadata = new List<ListPredefinedOptionMetadata>();

        [XmlArray("DetailPredefinedOptionsMetadata")]
        [XmlArrayItem("DetailPredefinedOptionMetadata")]
        public List<DetailPredefinedOptionMetadata> DetailPredefinedOptionMetadata = new List<DetailPredefinedOptionMetadata>();

        [XmlArray("EditPredefinedOptionsMetadata")]
        [XmlArrayItem("EditPredefinedOptionMetadata")]
        public List<EditDataPredefinedOptionMetadata> EditPredefinedOptionMetadata = new List<EditDataPredefinedOptionMetadata>();

        [XmlArray("WizardPredefinedOptionsMetadata")]
        [XmlArrayItem("WizardPredefinedOptionMetadata")]
        public List<WizardPredefinedOptionMetadata> WizardPredefinedOptionMetadata = new List<WizardPredefinedOptionMetadata>();
    }

    /// <summary>
    /// One interaction choice, read from the Name, Description and PreviewImageName attributes of
    /// its element.
    /// </summary>
    public class PELRETECInteraction
    {
        [XmlAttribute("Name")]
        public String Name;

        [XmlAttribute("Description")]
        public String Description;

        [XmlAttribute("PreviewImageName")]
        public String PreviewImageName;

        public string PreviewImagePath
        {
            get
            {
                // Builds the path on each read from the tools folder and the image name.
                // Path.Combine throws when PreviewImageName is null, as happens when the attribute
                // is absent.
                return Path.Combine(Constants.ToolsDirectory, "PredefinedOptionsMetadata", PreviewImageName);
            }
        }
    }
    #endregion
}
