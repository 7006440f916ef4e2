/*
 * Models one filter inside a designer panel's filters collection: it stores the filter's
 * properties, supplies computed defaults for Condition and ConditionAttributes, declares the
 * variables the filter needs, validates itself and emits a layout fragment. Almost every generated
 * piece depends on the parent FiltersNode's VisualizationMode. In Native mode, conditions refer to
 * the root element's shared SearchText variable. In the other modes they refer to this node's own
 * FilterVariable, and OnDemand adds a TempFilterVariable that the layout binds instead. Many
 * methods cast Parent to FiltersNode and read from it directly, so the node is expected to sit
 * under a FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The VariableDef and ControlDef ids (FilterVariable, TempFilterVariable, FieldContainer) are
    /// the ones later passed to GetVariableNameFromId and GetControlNameFromId. The actual names
    /// come from the patterns, so a filter with InternalName Status declares variables Status and
    /// Temp_Status and the table FilterContainer_Status.
    /// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Public, "Temp_{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.VariableVisibility, "FilterContainer_{InternalName}", false)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, INoSkip, ISDLayoutGenerator
    {
        public override string InternalCaption => InternalName;

        [NodePropertyDefinition]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// Marked NotNull, and several members read BasedOn.BasedOn or BasedOn.ObjKey with no null
        /// check: the attribute-list default, validation, variable generation and the template
        /// lookups.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Selects which default-condition builder GetDefaultValue runs: Standard builds a
        /// ConditionType from BasedOn, StringSearch builds a text-search predicate over
        /// ConditionAttributes.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get
            {
                return GetPropertyValue<FilterTypeEnum>("FilterType");
            }
            set
            {
                SetPropertyValue("FilterType", value);
            }
        }

        /// <summary>
        /// Shown only when FilterType is StringSearch (see IsVisibleProperty); its default is built
        /// by GetConditionAttributesDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public AttributeReferenceList ConditionAttributes
        {
            get
            {
                return GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
            }
            set
            {
                SetPropertyValue("ConditionAttributes", value);
            }
        }

        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        public ConditionType Condition
        {
            get
            {
                return GetPropertyValue<ConditionType>("Condition");
            }
            set
            {
                SetPropertyValue("Condition", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get
            {
                return GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                SetPropertyValue("NoSkip", value);
            }
        }

        /// <summary>
        /// Hides ConditionAttributes for every filter type except StringSearch; every other
        /// property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ConditionAttributes")
                return FilterType == FilterTypeEnum.StringSearch;

            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. The Standard branch always
        /// yields a ConditionType, even one with a null expression, so it always reports a value.
        /// StringSearch reports none when ConditionAttributes is empty, and other filter types
        /// never get a default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Condition")
            {
                FilterTypeEnum filterType = FilterType;
                switch (filterType)
                {
                    case FilterTypeEnum.Standard:
                        // The Standard path reads BasedOn and InternalName from the supplied
                        // property bag, whereas the StringSearch path reads this node's own
                        // ConditionAttributes.
                        value = GetStandardConditionDefaultValue(properties);
                        break;
                    case FilterTypeEnum.StringSearch:
                        value = GetStringSearchConditionDefaultValue();
                        break;
                    default:
                        value = null;
                        break;
                }
            }
            else if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
            }
            else
            {
                value = null;
            }
            return value != null;
        }

        /// <summary>
        /// Builds the default search list. It starts with the BasedOn attribute, whatever its type.
        /// When the filter belongs to a grid of type WithBaseTable or Auto, it then appends the
        /// grid's string attributes and the string attributes behind attribute-loaded grid
        /// variables, skipping duplicates. Example: BasedOn CustomerName with grid attributes
        /// CustomerName, CustomerId (numeric) and CustomerCity yields CustomerName, CustomerCity.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList refList = new AttributeReferenceList();
            KBModel model = FormDesignerPart.Model;

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute basedOnAtt = Jalnora.Architecture.Common.Objects.KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                refList.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
            }

            // With the null-conditional cast, a parent that is not a FiltersNode, or a FiltersNode
            // not under a BaseGridNode, leaves grid null, and the list holds only the BasedOn
            // entry.
            BaseGridNode grid = (this.Parent as FiltersNode)?.Parent as BaseGridNode;
            if (grid != null && (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.Auto))
            {
                foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        continue;

                    // Duplicates are detected by EntityKey, so an attribute already present,
                    // including the BasedOn one, is not added twice.
                    if (refList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        refList.ReferencedAttributes.Add(gridAtt.Attribute);
                }

                // Only variables that are based on an attribute and flagged LoadFromAttribute take
                // part, since only those carry an attribute value to search.
                foreach (IGridVariableNode var in grid.GridVariables.Where((v) => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        continue;

                    if (refList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                        refList.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }

            return refList;
        }

        /// <summary>
        /// Returns a plain string predicate, unlike the Standard path, which returns a
        /// ConditionType. It ORs one like-clause per listed attribute and guards the whole with an
        /// emptiness test. Example with CustomerName (string), CustomerId (numeric) and variable
        /// Search: CustomerName like "%" + &amp;Search + "%" or CustomerId.ToString() like "%" +
        /// &amp;Search + "%" when not &amp;Search.IsEmpty(). An empty list returns null.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                KBModel model = (KBModel)FormDesignerPart.Model;

                string varName;
                // Native filters share the root's SearchText variable, while the other modes
                // search on this filter's own variable.
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                    varName = (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                else
                    varName = (string)GetVariableNameFromId("FilterVariable");

                List<string> expressions = new List<string>(); ;

                foreach (var refAtt in ConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model);
                    // Non-string attributes are converted with ToString() so that the like
                    // operator can still apply to them.
                    if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        expressions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
                    else
                        expressions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
                }
                string predicate = string.Join(" or ", expressions);
                return predicate + " when not &" + varName + ".IsEmpty()";
            }
            return null;
        }

        /// <summary>
        /// Falls back to a ConditionType with a null expression when BasedOn is missing, is not an
        /// attribute, or InternalName is empty. Otherwise it delegates to the Native or in-screen
        /// builder according to the parent's VisualizationMode.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object value;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            string expression = null;
            if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = new ConditionType(FormDesignerPart.KBObject, expression);
            }
            else
            {
                // Direct cast: here the BasedOn key must resolve to an Attribute, or the cast
                // throws.
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);

                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                    expression = GetConditionForNativeFilter(att);
                else
                    expression = GetConditionForInScreenFilter(basedOn, att);

                value = new ConditionType(FormDesignerPart.KBObject, expression);
            }

            return value;
        }

        /// <summary>
        /// In Native mode a string attribute gets the StringSearch template from the panel designer
        /// settings, and other types get a ToString() like-match. Example for numeric Price with
        /// root variable Search: Price.ToString() like "%"+&amp;Search+"%" when not
        /// &amp;Search.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string expression;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                expression = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            else
                expression = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

            // Placeholders are replaced after the template is chosen, so the settings template can
            // also use <varName> and <attName>.
            expression = expression
                    .Replace("<varName>", (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"))
                    .Replace("<attName>", att.Name);
            return expression;
        }

        /// <summary>
        /// String attributes use the settings template, and date or datetime attributes may form a
        /// range with an adjacent filter. Any other type gets an equality test against this
        /// filter's own variable.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string expression;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                expression = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // The XPath axes look only at the immediately adjacent element on each side; if
                // that element is not a FilterNode, the cast gives null and no pairing happens.
                FilterNode prevSibling = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextSibling = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // Pairing requires the neighbour to be based on the same attribute and still to
                // use its default Condition. Example: adjacent filters FromDate then ToDate on
                // OrderDate produce OrderDate >= &FromDate for the first and OrderDate <= &ToDate
                // for the second. A neighbour whose condition was edited by hand leaves this
                // filter with an equality test.
                if (prevSibling?.BasedOn != null && prevSibling.BasedOn.BasedOn == BasedOnType.Attribute
                    && prevSibling.BasedOn.ObjKey == basedOnRef.ObjKey
                    && prevSibling.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    expression = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (nextSibling?.BasedOn != null && nextSibling.BasedOn.BasedOn == BasedOnType.Attribute
                    && nextSibling.BasedOn.ObjKey == basedOnRef.ObjKey
                    && nextSibling.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    expression = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    expression = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                expression = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            expression = expression
                .Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"))
                .Replace("<attName>", att.Name);

            return expression;
        }

        /// <summary>
        /// Picks the variable by the same rule as the default conditions: the root's SearchText in
        /// Native mode, otherwise this filter's FilterVariable.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                return (string)GetVariableNameFromId("FilterVariable");
            else
                return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, LONGVARCHAR
        /// or VARCHAR; otherwise an error positioned on this node is added and validation fails.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

                if (type == eDBType.CHARACTER || type == eDBType.LONGVARCHAR || type == eDBType.VARCHAR)
                    return true;

                output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Native filters cannot produce a layout and throw. OnDemand and FixedPosition each choose
        /// their own template table, and any other mode throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        /// <summary>
        /// ImportNode into a fresh XmlDocument makes a deep, detached copy, so the template table
        /// inside layoutRoot is left untouched. The copy is filled in and renamed to this filter's
        /// FieldContainer control before it is serialized.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode detachedNode = new XmlDocument().ImportNode(fieldContainerTable, true);

            UpdateFieldContent(detachedNode);
            SDLayoutHelper.SetProperty(detachedNode, "controlName", GetControlNameFromId("FieldContainer"));
            return detachedNode.OuterXml;
        }

        /// <summary>
        /// Copies settings from a ControlInfoNode child into the property dictionary when one
        /// exists; otherwise props stays empty.
        /// </summary>
        private void AddControlInfoToProperties(System.Collections.Generic.Dictionary<string, object> props)
        {
            ControlInfoNode ci = GetChildByType<ControlInfoNode>();
            if (ci != null)
            {
                ci.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// The template must contain a data element whose attribute is the placeholder
        /// &amp;FilterVariable, or an exception is thrown. Its labelPosition is parsed
        /// case-insensitively, and an unrecognised name makes Enum.Parse throw. Its class
        /// attribute, if present, becomes a ClassType.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode filterNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

            if (filterNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            LabelPositionEnum labelPosition = LabelPositionEnum.PlatformDefault;

            XmlAttribute labelPositionAttr = filterNode.Attributes["labelPosition"];

            XmlAttribute classAttr = filterNode.Attributes["class"];

            ClassType classType = null;
            if (classAttr != null)
                classType = new ClassType(this.FormDesignerPart.Model, classAttr.Value);

            if (labelPositionAttr != null)
                labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttr.Value, true);

            Dictionary<string, object> props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);

            string varName;
            // OnDemand binds the temporary variable, which GetVariables yields only in that mode;
            // FixedPosition binds the main filter variable.
            if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
                varName = (string)GetVariableNameFromId("TempFilterVariable");
            else
                varName = (string)GetVariableNameFromId("FilterVariable");

            string data = SDLayoutHelper.Variable(
               varName,
               labelPosition,
               Description,
               false,
               classType,
               true,
               InvisibleModeEnum.CollapseSpace,
               true,
               Description,
               null,
               props);

            // Assigning InnerXml replaces everything inside the placeholder's parent, so any
            // siblings of the placeholder element are discarded along with it.
            XmlNode parent = filterNode.ParentNode;
            parent.InnerXml = data;
        }

        /// <summary>
        /// Lazy iterator, so the model lookups run only when the sequence is enumerated. A
        /// Domain-based filter gets a domain-typed variable; any other BasedOn kind is looked up as
        /// an Attribute, and the as-cast gives null if the key resolves to something else.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var;
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                Jalnora.Genexus.Common.Objects.Domain dom = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                var = new Variable(varPart)
                {
                    DomainBasedOn = dom,
                };
            }
            else
            {
                Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

                var = new Variable(varPart)
                {
                    AttributeBasedOn = att,
                };
            }
            yield return new FormVariable(var, "FilterVariable");

            // OnDemand filters also need a second variable of the same type, which the layout
            // binds, as the TempFilterVariable.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                if (BasedOn.BasedOn == BasedOnType.Domain)
                {
                    Jalnora.Genexus.Common.Objects.Domain dom = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                    var = new Variable(varPart)
                    {
                        DomainBasedOn = dom
                    };
                }
                else
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

                    var = new Variable(varPart)
                    {
                        AttributeBasedOn = att
                    };
                }

                yield return new FormVariable(var, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Date and datetime filters prefer the TopFiltersDateFieldContainer table. When the layout
        /// lacks it, they fall back to the generic TopFiltersFieldContainer; if neither exists,
        /// null is returned.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            string controlName;
            if (type == eDBType.DATE || type == eDBType.DATETIME)
                controlName = "TopFiltersDateFieldContainer";
            else
                controlName = "TopFiltersFieldContainer";

            XmlNode node = layoutRoot.SelectSingleNode($".//table[@controlName=\"{controlName}\"]");

            if (node != null)
                return node;

            return layoutRoot.SelectSingleNode(@".//table[@controlName=""TopFiltersFieldContainer""]");
        }

        /// <summary>
        /// Mirrors the top-filter lookup for OnDemand templates: it prefers the date-specific table
        /// for date or datetime types and otherwise falls back to OnDemandFiltersFieldContainer.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            string controlName;
            if (type == eDBType.DATE || type == eDBType.DATETIME)
                controlName = "OnDemandFiltersDateFieldContainer";
            else
                controlName = "OnDemandFiltersFieldContainer";

            XmlNode node = layoutRoot.SelectSingleNode($".//table[@controlName=\"{controlName}\"]");

            if (node != null)
                return node;

            return layoutRoot.SelectSingleNode(@".//table[@controlName=""OnDemandFiltersFieldContainer""]");
        }

        public override int GetHelpPageId()
        {
            return 0x4e28;
        }
    }
}
