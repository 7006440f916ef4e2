/*
 * Represents one filter on a panel's filter list. It supplies default condition attributes and
 * condition text, declares the filter's variables, validates string-search filters and emits
 * layout XML by cloning a container table from a layout template. Most behaviour branches on the
 * parent FiltersNode's VisualizationMode. Native filters use the root element's shared
 * "SearchText" variable and cannot produce layout. OnDemand filters get an extra
 * "TempFilterVariable", and the layout is bound to it. FixedPosition filters use their own
 * "FilterVariable". Several methods cast Parent to FiltersNode and dereference it, so the node is
 * expected to sit under a FiltersNode.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "FieldContainer", "FilterVariable" and "TempFilterVariable" declared here are the
	/// ids later passed to GetControlNameFromId and GetVariableNameFromId. Their name templates are
	/// built on InternalName.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Layout, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Local, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Local, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		public override string InternalCaption { get { return this.InternalName; } }
		[NodePropertyDefinition()]
		public String Description { get { return base.GetPropertyValue<String>("Description"); } set { base.SetPropertyValue("Description", value); } }
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn { get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); } set { base.SetPropertyValue("BasedOn", value); } }
		[NodePropertyDefinition(), DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType { get { return base.GetPropertyValue<FilterTypeEnum>("FilterType"); } set { base.SetPropertyValue("FilterType", value); } }
		[NodePropertyDefinition(NotNull = false), BaseDesignerNodeDefaultValueResolver("InternalName"), BaseDesignerNodeVisibleResolver("FilterType")]
		public AttributeReferenceList ConditionAttributes { get { return base.GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); } set { base.SetPropertyValue("ConditionAttributes", value); } }
		/// <summary>
		/// GetDefaultValue builds this property's default from FilterType, BasedOn and
		/// InternalName, and, for string search, from ConditionAttributes, which are the properties
		/// named in the resolver.
		/// </summary>
		[NodePropertyDefinition(NotNull = false), BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition { get { return base.GetPropertyValue<ConditionType>("Condition"); } set { base.SetPropertyValue("Condition", value); } }
		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public Boolean NoSkip { get { return base.GetPropertyValue<Boolean>("NoSkip"); } set { base.SetPropertyValue("NoSkip", value); } }

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ConditionAttributes is ever hidden, and only when FilterType is not
			// StringSearch. Every other property name returns true.
			return !(propertyName == "ConditionAttributes") || FilterType == FilterTypeEnum.StringSearch;
		}

        /// <summary>
        /// Reports a default only when a non-null value was produced. FilterType and BasedOn are
        /// read from the supplied property bag rather than from this node's own properties, so a
        /// default can be computed from values that are still being edited.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
                // GetConditionAttributesDefaultValue always returns a list, possibly empty, so
                // this branch always reports a default.
                return value != null;
            }
            else if (propertyName == "Condition")
            {
                FilterTypeEnum filterType = properties.GetPropertyValue<FilterTypeEnum>("FilterType");

                if (filterType == FilterTypeEnum.Standard)
                {
                    value = GetStandardConditionDefaultValue(properties);
                }
                else if (filterType == FilterTypeEnum.StringSearch)
                {
                    value = GetStringSearchConditionDefaultValue();
                }
                else 
                {
                    // Filter types other than Standard and StringSearch have no default condition.
                    value = null;
                }

                return value != null;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Builds the searchable attribute list in order. The BasedOn attribute comes first when
        /// the filter is based on an attribute. Next come the string attributes of a base-table
        /// grid, then string attributes behind the grid's attribute-loaded variables, each skipped
        /// if its entity key is already listed. Example: BasedOn Name (string) with grid attributes
        /// Name, Code (numeric) and Description (string) gives [Name, Description].
        /// </summary>
        private Object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attList = new AttributeReferenceList();

            if (this.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Attribute att = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
                attList.ReferencedAttributes.Add(new KBObjectReference(att));
            }

            // Grid columns are added only when this filter sits in a FiltersNode whose own parent
            // is a grid. Otherwise the list holds at most the BasedOn attribute.
            if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent.Parent as BaseGridNode;

                if (grid.GridType == GridType_Enum.WithBaseTable)
                {
                    foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                    {
                        Attribute gridAttribute = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;

                        // Duplicates are detected by EntityKey, so an attribute reached both
                        // through BasedOn and through a grid column appears once.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type) &&
                            attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            attList.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    // Only grid variables based on an attribute and loaded from it count. Their
                    // attribute is taken from the variable's BasedOn reference.
                    foreach (IGridVariableNode v in from gridVar in grid.GridVariables
                            where gridVar.BasedOn.BasedOn == BasedOnType.Attribute && gridVar.LoadFromAttribute
                            select gridVar)
                    {
                        Attribute varAttribute = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;

                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(varAttribute.Type) &&
                            attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                        {
                            attList.ReferencedAttributes.Add(new KBObjectReference(varAttribute));
                        }
                    }
                }
            }

            return attList;
        }

        /// <summary>
        /// Joins one "like" clause per condition attribute with "or" and appends a single emptiness
        /// guard. Example with Name (string), Id (numeric) and variable Search: Name like "%" +
        /// &amp;Search + "%" or Id.ToString() like "%" + &amp;Search + "%" when not
        /// &amp;Search.IsEmpty(). Returns null when no attributes are listed, so GetDefaultValue
        /// then reports no default.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            Jalnora.Architecture.Common.Objects.KBModel model = null;
            String variableName;

            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                model = this.FormDesignerPart.Model;

                // Native filters all search through the panel-wide SearchText variable. Other
                // modes use this filter's own variable.
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    variableName = this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                }
                else
                {
                    variableName = this.GetVariableNameFromId("FilterVariable");
                }

                List<string> allConditions = new List<string>();

                foreach (Attribute att in ConditionAttributes.ReferencedAttributes.Select(r => r.GetKBObject(model)))
                {
                    // If the attribute is string, then we don't need the ToString() method.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        allConditions.Add(att.Name + " like \"%\" + &" + variableName + " + \"%\"");
                    }
                    else
                    {
                        allConditions.Add(att.Name + ".ToString() like \"%\" + &" + variableName + " + \"%\"");
                    }
                }

                // The guard is appended once after the whole joined expression, not to each
                // alternative.
                return string.Join(" or ", allConditions) + " when not &" + variableName + ".IsEmpty()";
            }

            return null;
        }

        /// <summary>
        /// Always returns a ConditionType, even when the condition text is null because BasedOn is
        /// not an attribute or InternalName is empty. In that case GetDefaultValue still reports a
        /// default, with empty condition text.
        /// </summary>
        Object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            Object value;
            String cond = null;
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            // An empty InternalName yields no text because the filter variable's name is derived
            // from it.
            if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute && !String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                Attribute att = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);

                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    cond = GetConditionForNativeFilter(att);
                }
                else
                {
                    cond = GetConditionForInScreenFilter(basedOnRef, att);
                }
            }

            value = new ConditionType(FormDesignerPart.KBObject, cond);

            return value;
        }

        /// <summary>
        /// Builds the native-mode condition around the shared SearchText variable. String
        /// attributes use the StringSearch template from the designer settings. Other types are
        /// converted with ToString and matched with like. Placeholders in the settings template are
        /// replaced as well. Example: attribute Qty with variable SearchText gives Qty.ToString()
        /// like "%"+&amp;SearchText+"%" when not &amp;SearchText.IsEmpty().
        /// </summary>
        String GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            String cond;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                cond = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                cond = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }

            cond = cond.Replace("<varName>", this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            cond = cond.Replace("<attName>", att.Name);
            return cond;
        }

        /// <summary>
        /// String attributes use the settings template. Other non-date types use equality. Date and
        /// datetime attributes pair with an adjacent filter on the same attribute to form a range.
        /// Example: two adjacent OrderDate filters with default conditions give the first one &gt;=
        /// (its next sibling matches) and the second one &lt;= (its previous sibling matches). A
        /// lone date filter uses =. The previous sibling is checked first, so the middle filter of
        /// three matching ones gets &lt;=.
        /// </summary>
        String GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            String cond;
            FilterNode prevNode;
            FilterNode nextNode;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                cond = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // Only the immediately adjacent element is examined. A non-filter neighbour
                // becomes null and breaks the pairing.
                prevNode = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                nextNode = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // A neighbour counts only while its own Condition still holds the default, so a
                // hand-edited neighbour does not turn this filter into a range bound.
                if (prevNode != null && prevNode.BasedOn != null && prevNode.BasedOn.BasedOn == BasedOnType.Attribute && prevNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    ((PropertyManager.PropertySpecDescriptor)prevNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    cond = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (nextNode != null && nextNode.BasedOn != null && nextNode.BasedOn.BasedOn == BasedOnType.Attribute && nextNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    ((PropertyManager.PropertySpecDescriptor)nextNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    cond = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            // The variable placeholder is replaced before the attribute placeholder, in the same
            // order as the native variant.
            cond = cond.Replace("<varName>", this.GetVariableNameFromId("FilterVariable"));
            cond = cond.Replace("<attName>", att.Name);
            return cond;
        }

        /// <summary>
        /// Returns the variable that carries this filter's value: its own FilterVariable in
        /// non-native modes, or the shared SearchText in native mode.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
            {
                return this.GetVariableNameFromId("FilterVariable");
            }

            return this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only string-search filters are checked. Their BasedOn type must be CHARACTER,
        /// LONGVARCHAR or VARCHAR, tested directly against these three types rather than through
        /// the string-type helper. On failure an error positioned at this node is added and
        /// validation fails.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;

                if (type != eDBType.CHARACTER && type != eDBType.LONGVARCHAR && type != eDBType.VARCHAR)
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Native mode throws before any layout work. OnDemand and FixedPosition each pick a
        /// template container table, and any other mode throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var visualizationMode = (this.Parent as FiltersNode).VisualizationMode;

            if (visualizationMode == VisualizationModeEnum.Native)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
            }

            switch (visualizationMode)
            {
                case VisualizationModeEnum.OnDemand:
                    return this.GetLayoutForOnScreenFilter(
                        this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                case VisualizationModeEnum.FixedPosition:
                    return this.GetLayoutForOnScreenFilter(
                        this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        /// <summary>
        /// ImportNode makes a deep copy owned by a new document, so the template under layoutRoot
        /// is left unchanged. The copy gets the filter's variable and its FieldContainer control
        /// name before being serialised.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
			XmlNode newNode = new XmlDocument().ImportNode(fieldContainerTable, true);

            UpdateFieldContent(newNode);
            SDLayoutHelper.SetProperty(newNode, "controlName", this.GetControlNameFromId("FieldContainer"));

            return newNode.OuterXml;
        }

        /// <summary>
        /// The ControlInfoNode child is optional. Without one, the dictionary stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode c = this.GetChildByType<ControlInfoNode>();

            if (c != null)
            {
                c.SetControlInfoProperties(props); 
            }
        }

        /// <summary>
        /// Finds the template's data element bound to the "&amp;FilterVariable" placeholder and
        /// throws if it is absent. The label position is parsed case-insensitively and defaults to
        /// None. Enum.Parse throws on an unknown value. The template's class becomes a ClassType
        /// passed to the generated variable.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode varNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

            if (varNode != null)
            {
                var labelPosition = LabelPositionEnum.None;

                XmlAttribute labelPositionAttr = varNode.Attributes["labelPosition"];

                if (labelPositionAttr != null)
                {
                    labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttr.Value, true);
                }

                ClassType classType = null;

                XmlAttribute gridClassAttr = varNode.Attributes["class"];

                if (gridClassAttr != null)
                {
                    classType = new ClassType(this.FormDesignerPart.Model, gridClassAttr.Value);
                }

                Dictionary<string, object> ctrlProp = new Dictionary<string, object>();

                AddControlInfoToProperties(ctrlProp);

                // In OnDemand mode the layout shows the temporary variable, while FilterVariable
                // still holds the value used by the condition.
                String newVariable = SDLayoutHelper.Variable(
                    (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand
                        ? this.GetVariableNameFromId("TempFilterVariable")
                        : this.GetVariableNameFromId("FilterVariable"), 
                    labelPosition, 
                    this.Description, 
                    false, 
                    classType, 
                    true, 
                    InvisibleModeEnum.CollapseSpace, 
                    true, 
                    this.Description,
                    null,
                    ctrlProp);

                // This replaces all children of the data element's parent, not just the data
                // element itself, so any siblings inside that parent are replaced too.
                varNode.ParentNode.InnerXml = newVariable;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }
        }

        /// <summary>
        /// An iterator that always yields FilterVariable first and, only in OnDemand mode, also
        /// yields TempFilterVariable. Both variables are typed the same way: by Domain when BasedOn
        /// is a domain, otherwise by attribute. Being lazy, the parent's mode is read only when
        /// enumeration reaches the second variable.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable varFilter = new Variable(varPart);

            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                varFilter.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            }
            else
            {
                varFilter.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }

            yield return new FormVariable(varFilter, "FilterVariable");

            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                Variable variable = new Variable(varPart);

                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
                }
                else
                {
                    variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }

                yield return new FormVariable(variable, "TempFilterVariable");
            }
        }

		/// <summary>
		/// DATE and DATETIME filters prefer the TopFiltersDateFieldContainer table. If the layout
		/// has none, the generic TopFiltersFieldContainer is used. Returns null when neither table
		/// exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string containerName = null;
			eDBType type = (this.BasedOn as BasedOnReference).GetTypedObject(this.FormDesignerPart.Model).Type;

			if (type == eDBType.DATE || type == eDBType.DATETIME)
			{
				containerName = "TopFiltersDateFieldContainer"; 
			} 
			else
			{
				containerName = "TopFiltersFieldContainer";              
			}

			XmlNode topFieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", containerName));

			if (topFieldContainerTable != null)
			{
				return topFieldContainerTable;
			}

            return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same selection rule for on-demand layouts: the date-specific container if present,
		/// otherwise OnDemandFiltersFieldContainer, or null if neither is found.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string containerName = null;
			eDBType type = (this.BasedOn as BasedOnReference).GetTypedObject(this.FormDesignerPart.Model).Type;

			if (type == eDBType.DATE || type == eDBType.DATETIME)
			{
				containerName = "OnDemandFiltersDateFieldContainer";
			}
			else
			{
				containerName = "OnDemandFiltersFieldContainer";
			}

			XmlNode topFieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", containerName));

			if (topFieldContainerTable != null)
			{
				return topFieldContainerTable;
			}

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

        public override int GetHelpPageId() { return 20008; }
    }
}
