/*
 * Defines a filter node in the panel designer tree that turns its BasedOn attribute or domain into
 * form variables, a default filter condition and a layout fragment. GetDefaultValue computes the
 * ConditionAttributes and Condition defaults on request. The Condition default depends on
 * FilterType, BasedOn, InternalName and the VisualizationMode of the parent FiltersNode, which
 * decides whether a condition refers to the root element's SearchText variable or to this node's
 * own FilterVariable. GetVariables yields FilterVariable, plus TempFilterVariable in OnDemand
 * mode. GetLayout copies a field-container table from the layout template and rewrites its
 * &FilterVariable data element with those variable names. Several methods cast Parent to
 * FiltersNode, so they expect the node to sit under one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Workspace;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Definition;
using Jalnora.Common.Framework.Properties;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Properties;
using System.Xml;
using LanviRa.Resources;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Definition.WinForm;
using Jalnora.Common.Location;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Helpers;
using System.ComponentModel.Design.Serialization;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here, FieldContainer, TempFilterVariable and FilterVariable, are the ones
    /// that GetControlNameFromId and GetVariableNameFromId look up below; each comes with its own
    /// name template.
    /// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
    InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Control, "FilterContainer_{InternalName}", 
        false)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Form, "Temp_{InternalName}", true)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Form, "{InternalName}", true)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        /// <summary>
        /// The caption is the internal name, which matches CaptionProperties in the node
        /// definition.
        /// </summary>
        public override string InternalCaption { get { return InternalName; } }

        [NodePropertyDefinition()]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Marked NotNull; validation, GetVariables and the layout table lookups dereference
        /// BasedOn without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
            set { SetPropertyValue("FilterType", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue, and IsVisibleProperty hides it unless FilterType
        /// is StringSearch.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [NodePropertyDefinition(NotNull = false)]
        public AttributeReferenceList ConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
            set { SetPropertyValue("ConditionAttributes", value); }
        }

        /// <summary>
        /// The resolver lists the properties whose values feed the computed default, separated by
        /// colons; GetDefaultValue reads FilterType, ConditionAttributes, BasedOn and InternalName
        /// to build it.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Every property except ConditionAttributes is visible; ConditionAttributes is visible
        /// only for StringSearch filters.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "ConditionAttributes" || this.FilterType == FilterTypeEnum.StringSearch;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced, with value left null otherwise.
        /// For StringSearch the Condition is built from this node's own ConditionAttributes; for
        /// Standard it reads BasedOn and InternalName from the supplied bag; other filter types get
        /// no default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    break;

                case "Condition":
                    switch (this.FilterType)
                    {
                        case FilterTypeEnum.StringSearch:
                            value = GetStringSearchConditionDefaultValue();
                            break;
                        case FilterTypeEnum.Standard:
                            value = GetStandardConditionDefaultValue(properties);
                            break;
                        default:
                            value = null;
                            break;
                    }

                    break;
                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        /// <summary>
        /// Starts with the BasedOn attribute, if there is one. When the parent FiltersNode sits in
        /// a grid of one of the three listed types, it then adds string-typed grid attributes and
        /// string-typed variables loaded from attributes, skipping keys already present. Example:
        /// BasedOn A plus grid attributes A and B (strings) and C (numeric) gives A, B.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList value = new AttributeReferenceList();

            //Filter se basea en atributo o variable GX
            if (this.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                // The BasedOn attribute is added whatever its data type; only the grid-derived
                // entries are filtered by string type.
                value.ReferencedAttributes.Add(new KBObjectReference(att));
            }

            if (this.Parent is FiltersNode)
            {
                // The grid is the grandparent, reached through the FiltersNode; any other
                // grandparent leaves only the BasedOn entry.
                BaseGridNode gridNode = (this.Parent as FiltersNode).Parent as BaseGridNode;

                //Filter es parte de una grilla
                if (gridNode != null)
                {
                    if (gridNode.GridType == GridType_Enum.WithBaseTableOnlyAttributes ||
                        gridNode.GridType == GridType_Enum.WithBaseTableWithVariables ||
                        gridNode.GridType == GridType_Enum.WithoutBaseTable)
                    {
                        foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
                        {
                            // The EntityKey check keeps an attribute that was already added from
                            // BasedOn from appearing twice.
                            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType((gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type) &&
                                value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                            {
                                value.ReferencedAttributes.Add(gridAtt.Attribute);
                            }
                        }

                        // Only variables that are based on an attribute and loaded from it are
                        // considered, because the condition text filters on attributes.
                        IEnumerable<IGridVariableNode> varNodes = gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);

                        using (IEnumerator<IGridVariableNode> enumerator = varNodes.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                IGridVariableNode var = enumerator.Current;
                                Jalnora.Genexus.Common.Objects.Attribute varAtt = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                                // A variable's BasedOn.ObjKey is compared with the EntityKeys
                                // already listed, so a variable and a grid attribute that share an
                                // attribute add it once.
                                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(varAtt.Type) &&
                                    value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                                    value.ReferencedAttributes.Add(new KBObjectReference(varAtt));
                            }
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Builds one like-clause per condition attribute, joins them with or, and guards the whole
        /// with a non-empty check. Example with Name (string), Code (numeric) and variable S: Name
        /// like "%" + &amp;S + "%" or Code.ToString() like "%" + &amp;S + "%" when not
        /// &amp;S.IsEmpty(). An empty list gives null, so no default is reported.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                KBModel model = (KBModel)this.FormDesignerPart.Model;

                string searchText = "";
                // Native mode searches through the panel-wide SearchText variable of the root
                // element; other modes use this filter's own variable.
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                    searchText = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                else
                    searchText = (string)this.GetVariableNameFromId("FilterVariable");

                List<string> attList = new List<string>();

                foreach (KBObjectReference refAtt in this.ConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model);

                    // Non-string attributes are converted with ToString so that the like
                    // comparison still applies.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        attList.Add("" + att.Name + " like \"%\" + &" + searchText + " + \"%\"");
                    else
                        attList.Add("" + att.Name + ".ToString() like \"%\" + &" + searchText + " + \"%\"");
                }

                return string.Join(" or ", attList)
                    + " when not &" + searchText + ".IsEmpty()";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Always returns a ConditionType, so a Standard filter always reports a default. BasedOn
        /// that is missing or not an attribute yields empty condition text, and so does an empty
        /// InternalName; otherwise the text is chosen by the parent's visualization mode.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object value;

            // BasedOn and InternalName are read from the supplied property bag, not through this
            // node's getters.
            BasedOnReference basedRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            if (basedRef == null || basedRef.BasedOn != BasedOnType.Attribute)
                value = new ConditionType(((KBObjectPart)this.FormDesignerPart).KBObject, (string)null);
            else
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)basedRef.GetTypedObject(this.FormDesignerPart.Model);

                string condText;
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                    condText = null;
                else if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                    condText = GetConditionForNativeFilter(att);
                else
                    condText = GetConditionForInScreenFilter(basedRef, att);

                value = new ConditionType(((KBObjectPart)this.FormDesignerPart).KBObject, condText);
            }
            return value;
        }

        /// <summary>
        /// Gets the condition when the based on comes from an attribute and it is placed in the navigation bar.
        /// </summary>
        /// <param name="att">The attribute</param>
        /// <returns>The condition for the attribute</returns>
        private string GetConditionForNativeFilter( Jalnora.Genexus.Common.Objects.Attribute att)
        {
            // For a string attribute the template comes from the StringSearch designer setting;
            // any other type is converted to text and matched with like. Example: OrderDate with
            // variable S gives OrderDate.ToString() like "%"+&S+"%" when not &S.IsEmpty().
            string cond = null;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                cond = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            else
                cond = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()"; //In this case, the filter is always String

            // The substitution runs after the template is chosen, so placeholders inside the
            // StringSearch setting are replaced as well.
            cond = cond.Replace("<varName>", this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));

            cond = cond.Replace("<attName>", att.Name);

            return cond;
        }

        /// <summary>
        /// Gets the condition when the basedOn comes from an attribute anda it is placed within the data section.
        /// </summary>
        /// <param name="att">The attribute</param>
        /// <returns>The condition for the attribute</returns>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            // Date and datetime filters next to each other, based on the same attribute, form a
            // range. With adjacent From and To both on OrderDate, From sees its following sibling
            // and gets OrderDate >= &From, and To sees its preceding sibling and gets OrderDate <=
            // &To. A lone date filter gets =.
            string cond = null;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                cond = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                FilterNode t1FilterNode = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;

                FilterNode t2FilterNode = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

                //Condicion de <=
                if (t1FilterNode != null && t1FilterNode.BasedOn != null && t1FilterNode.BasedOn.BasedOn == BasedOnType.Attribute &&
                    t1FilterNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    ((PropertyManager.PropertySpecDescriptor)t1FilterNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    cond = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (t2FilterNode != null && t2FilterNode.BasedOn != null && t2FilterNode.BasedOn.BasedOn == BasedOnType.Attribute &&
                    t2FilterNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    ((PropertyManager.PropertySpecDescriptor)t2FilterNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue) //Condicion de >=
                {
                    cond = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else //Condicion de =
                {
                    cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            // In-screen filters compare against this node's own FilterVariable, not the root
            // SearchText variable.
            cond = cond.Replace("<varName>", (String)this.GetVariableNameFromId("FilterVariable"));
            cond = cond.Replace("<attName>", att.Name);

            return cond;
        }

        /// <summary>
        /// Uses the same variable choice as the default conditions, so the load event and the
        /// condition refer to the same variable.
        /// </summary>
        internal String GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                return (String)this.GetVariableNameFromId("FilterVariable");
            else
                return (String)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
        /// LONGVARCHAR; anything else adds a warning and returns false. Every other filter type
        /// passes.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.FilterType == FilterTypeEnum.StringSearch)
            {
                Jalnora.Genexus.Common.eDBType? att2EvaluateType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                if (!(att2EvaluateType == eDBType.CHARACTER || att2EvaluateType == eDBType.VARCHAR || att2EvaluateType == eDBType.LONGVARCHAR))
                {
                    output.Add(new OutputError(
                        string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName),
                        MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Native filters have no layout and throw. OnDemand and FixedPosition each pick their own
        /// container table from the template, and any other mode throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
                default:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
            }
        }

        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode newNode;
            // ImportNode into a new document makes a deep copy, so UpdateFieldContent edits the
            // copy and leaves the template under layoutRoot unchanged.
            newNode = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(newNode);
            // The copied table is renamed to this node's FieldContainer control so that each
            // filter gets its own container.
            SDLayoutHelper.SetProperty(newNode, "controlName", this.GetControlNameFromId("FieldContainer"));
            return newNode.OuterXml;   
        }

        /// <summary>
        /// Copies control settings from a ControlInfoNode child when one exists; without one the
        /// dictionary stays as it was.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlNode = this.GetChildByType<ControlInfoNode>();
            
            if (controlNode != null)
                controlNode.SetControlInfoProperties(props);
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // The template marks the field with the placeholder attribute &FilterVariable; a
            // template without it cannot be filled and raises an exception.
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

            if (dataNode == null)
            {                
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
            }
            else
            {
                Dictionary<string, object> attProperties = new Dictionary<string, object>();
                LabelPositionEnum labelPosition = LabelPositionEnum.None;

                XmlAttribute posAtt = dataNode.Attributes["labelPosition"];

                if (posAtt != null)
                    labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), posAtt.Value, true);

                ClassType classType = null; 
                XmlAttribute classAtt = dataNode.Attributes["class"];
                if (classAtt != null)
                    classType = new ClassType((KBModel)this.FormDesignerPart.Model, classAtt.Value);

                AddControlInfoToProperties(attProperties);

                string var;
                // OnDemand binds the temporary variable, which GetVariables creates only in that
                // mode; other modes bind FilterVariable.
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
                    var = (String)this.GetVariableNameFromId("TempFilterVariable");
                else
                    var = (String)this.GetVariableNameFromId("FilterVariable");

                string xmlData = SDLayoutHelper.Variable(var, labelPosition, this.Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true,
                   this.Description, null, attProperties);

                // Replaces the whole content of the data element's parent, so any siblings of the
                // data element inside that parent are replaced too.
                dataNode.ParentNode.InnerXml = xmlData;
            }
        }

        /// <summary>
        /// A lazy iterator that yields FilterVariable, typed by the BasedOn domain or otherwise by
        /// the BasedOn attribute. In OnDemand mode it also yields TempFilterVariable with the same
        /// typing, which the layout binds to.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
                var.DomainBasedOn = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain;
            else
                var.AttributeBasedOn = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

            yield return new FormVariable(var, "FilterVariable");

            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                var = new Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                    var.DomainBasedOn = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain;
                else
                    var.AttributeBasedOn = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
    
                yield return new FormVariable(var, "TempFilterVariable");
            }
        }

        /// <summary>
        /// DATE and DATETIME filters look for TopFiltersDateFieldContainer first; when it is
        /// absent, or for other types, TopFiltersFieldContainer is used. The result is null if
        /// neither table exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType? att2EvaluateType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;

            string tablename;
            if (att2EvaluateType == eDBType.DATE || att2EvaluateType == eDBType.DATETIME)
                tablename = "TopFiltersDateFieldContainer";
            else
                tablename = "TopFiltersFieldContainer";

            XmlNode newNode;
            newNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", tablename));

            if (newNode == null)                        
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");

            return newNode;
        }

        /// <summary>
        /// Follows the same rule for on-demand filters: DATE and DATETIME try
        /// OnDemandFiltersDateFieldContainer and fall back to OnDemandFiltersFieldContainer; null
        /// if neither exists.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType? att2EvaluateType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;

            string tablename;
            if (att2EvaluateType == eDBType.DATE || att2EvaluateType == eDBType.DATETIME)
                tablename = "OnDemandFiltersDateFieldContainer";
            else
                tablename = "OnDemandFiltersFieldContainer";

            XmlNode newNode;
            newNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", tablename));

            if (newNode == null)
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");

            return newNode;
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
