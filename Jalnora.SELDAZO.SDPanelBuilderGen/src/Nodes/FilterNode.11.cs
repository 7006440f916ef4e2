/*
 * Defines the designer node for one filter inside a filters node. It works out default filter
 * conditions, checks the filter, declares its variables and generates its layout XML. Property
 * values live in the base node's property bag and are read and written by name. Most paths first
 * read the visualization mode of the parent FiltersNode, so the node expects that parent. The mode
 * decides whether conditions use the root's shared SearchText variable or the node's own
 * FilterVariable. It also decides which layout container template is copied and which variables
 * are emitted.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.ComponentModel;
using System.Collections.Generic;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.Common.Helpers.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The name templates embed {InternalName}. The ids "TempFilterVariable", "FieldContainer" and
	/// "FilterVariable" are the keys later passed to GetVariableNameFromId and GetControlNameFromId
	/// to get the concrete names.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Private, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Default2, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, INoSkip, ISDLayoutGenerator
	{
		#region Overrides

		/// <summary>
		/// The caption is the internal name. The string-search validation warning shows this text.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each property is kept in the base property bag under a string key. The key must match
		/// the name that the resolvers and the default-value code ask for.
		/// </summary>
		[NodePropertyDefinition()]
		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				base.SetPropertyValue("Description", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get
			{
				return base.GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				base.SetPropertyValue("BasedOn", value);
			}
		}

        /// <summary>
        /// The filter type picks which default-condition builder runs. It also controls whether
        /// ConditionAttributes is shown.
        /// </summary>
        [DefaultValue(FilterTypeEnum.Standard)]
        [NodePropertyDefinition()]
        public FilterTypeEnum FilterType
        {
            get
            {
                return base.GetPropertyValue<FilterTypeEnum>("FilterType");
            }
            set
            {
                base.SetPropertyValue("FilterType", value);
            }
        }

		/// <summary>
		/// The colon-separated names list the properties this default depends on. InternalName and
		/// BasedOn are read from the supplied bag; FilterType and ConditionAttributes are read from
		/// this node.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		public ConditionType Condition
		{
			get
			{
				return base.GetPropertyValue<ConditionType>("Condition");
			}
			set
			{
				base.SetPropertyValue("Condition", value);
			}
		}
   
		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition()]
		public bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				base.SetPropertyValue("NoSkip", value);
			}
		}

        /// <summary>
        /// This property is only shown when FilterType is StringSearch. Its default is the set of
        /// attributes the string search matches against.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public AttributeReferenceList ConditionAttributes
        {
            get
            {
                return base.GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
            }
            set
            {
                base.SetPropertyValue("ConditionAttributes", value);
            }
        }

		#endregion

		#region INodeIsVisibleProperty implementation

		/// <summary>
		/// Every property is visible except ConditionAttributes, which appears only for
		/// string-search filters.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            return (propertyName != "ConditionAttributes" || (FilterType == FilterTypeEnum.StringSearch));
		}

		#endregion

		#region INodeGetDefaultValue implementation

		/// <summary>
		/// Returns true only when a default was produced. Standard conditions always yield a
		/// ConditionType and the attribute list is always non-null, so those cases return true. A
		/// string search with no attributes returns false, as does any other property name.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Condition")
			{
				if (this.FilterType == FilterTypeEnum.Standard)
				{
					value = GetStandardConditionDefaultValue(properties);
				}
				else if (this.FilterType == FilterTypeEnum.StringSearch)
				{
					value = this.GetStringSearchConditionDefaultValue();
				}
			}
            else if (propertyName == "ConditionAttributes")
            {
                value = this.GetConditionAttributesDefaultValue();
            }

			return (value != null);
		}

        /// <summary>
        /// Builds the searchable attribute list. The BasedOn attribute comes first. Inside a grid
        /// with a base table, its string attributes follow, then string attributes behind variables
        /// loaded from attributes. For example, a filter on CustomerName in a grid showing
        /// CustomerName, CustomerCity and numeric CustomerId gives CustomerName and CustomerCity.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList conditionAttRefList = new AttributeReferenceList();

            // A domain-based filter contributes no entry of its own. Only grid members can then
            // fill the list.
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Architecture.Common.Objects.KBObject.Get(base.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                conditionAttRefList.ReferencedAttributes.Add(new KBObjectReference(attribute));
            }

            // Within a grid with base table, the string attributes and the variables loaded from them are searched too.
            if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
            {
                BaseGridNode gridNode = this.Parent.Parent as BaseGridNode;

                if (gridNode.GridType == GridType_Enum.WithBaseTable)
                {
                    foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute gridAttribute =
                            gridAtt.Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                        // All is true only when no entry already has this entity key. This keeps
                        // the BasedOn attribute and repeated grid attributes from appearing twice.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type)
                            && conditionAttRefList.ReferencedAttributes.All(refAtt => (refAtt.EntityKey != gridAtt.Attribute.EntityKey)))
                        {
                            conditionAttRefList.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    // Only variables that are based on an attribute and loaded from it qualify.
                    // Their attribute is resolved below to test its type.
                    var gridVars = gridNode.GridVariables.Where(
                        v => (v.BasedOn.BasedOn == BasedOnType.Attribute) && v.LoadFromAttribute);

                    foreach (var gridVar in gridVars)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute =
                            gridVar.BasedOn.GetTypedObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                        // Duplicates are checked against the variable's BasedOn key, so a variable
                        // loaded from an already-listed attribute adds nothing.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attribute.Type)
                            && conditionAttRefList.ReferencedAttributes.All(refAtt => (refAtt.EntityKey != gridVar.BasedOn.ObjKey)))
                        {
                            conditionAttRefList.ReferencedAttributes.Add(new KBObjectReference(attribute));
                        }
                    }
                }
            }

            return conditionAttRefList;
        }

		/// <summary>
		/// ORs one "like" test per attribute and guards the whole expression with an emptiness
		/// check. With search variable FilterText, attributes CustomerName (string) and CustomerId
		/// (numeric) give: CustomerName like "%" + &amp;FilterText + "%" or CustomerId.ToString()
		/// like "%" + &amp;FilterText + "%" when not &amp;FilterText.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			string filterTextVariableName;

			// In native mode every filter searches through the root's shared SearchText variable.
			// Other modes use this filter's own variable.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				filterTextVariableName = (string)((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText");
			else
				filterTextVariableName = (string)this.GetVariableNameFromId("FilterVariable");

			IEnumerable<Jalnora.Architecture.Common.Objects.KBObjectReference> attributeReferences = this.ConditionAttributes.ReferencedAttributes;

			// An empty attribute list gives null, so GetDefaultValue reports that no default
			// exists.
			if (attributeReferences.Count() > 0)
			{
				List<string> conditions = new List<string>();
				Jalnora.Architecture.Common.Objects.KBModel model = (Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model;
				
				foreach (var attRef in attributeReferences)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)attRef.GetKBObject(model);
					
					// Non-string attributes are converted with ToString so that the "like"
					// contains-match can apply to them.
					if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						conditions.Add(att.Name + ".ToString() like \"%\"" + " + " + "&" + filterTextVariableName + " + \"%\"");
					else
						conditions.Add(att.Name + " like \"%\"" + " + " + "&" + filterTextVariableName + " + \"%\"");
				}

				return (string.Join(" or ", conditions) + " when not &" + filterTextVariableName + ".IsEmpty()");
			}

			return null;
		}

		/// <summary>
		/// Starts from a ConditionType with no text. The text is only filled in when InternalName
		/// is non-empty and BasedOn is set. In native mode only attribute-based filters get a
		/// condition; in other modes a non-attribute BasedOn keeps null text.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object conditionData = new ConditionType(this.FormDesignerPart.KBObject, null);

            if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

                if (basedOn != null)
                {
                    if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                    {
                        if (basedOn.BasedOn == BasedOnType.Attribute)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(base.FormDesignerPart.Model, basedOn.ObjKey);
                            conditionData = new ConditionType(this.FormDesignerPart.KBObject, GetConditionForNativeFilter(att));
                        }
                    }
                    else
                    {
                        string basedOnTypeName = null;

                        if (basedOn.BasedOn == BasedOnType.Attribute)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(base.FormDesignerPart.Model, basedOn.ObjKey);
                            basedOnTypeName = GetConditionForInScreenFilter(basedOn, att);
                        }

                        conditionData = new ConditionType(this.FormDesignerPart.KBObject, basedOnTypeName);
                    }
                }
            }

			return conditionData;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings. Other types
		/// use a ToString contains-match. Both get the emptiness guard, and the &lt;varName&gt; and
		/// &lt;attName&gt; placeholders are then replaced with the root SearchText variable name
		/// and the attribute name.
		/// </summary>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition = null;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				condition = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			else
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

			condition = condition.Replace("<varName>", (string)((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// String attributes use the settings template. DATE and DATETIME attributes can form a
		/// range with an adjacent filter; everything else gets an equality test. Placeholders are
		/// then filled with this filter's FilterVariable name and the attribute name.
		/// </summary>
		private string GetConditionForInScreenFilter(Jalnora.SELDAZO.Common.Types.BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition = null;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// The XPath [1] takes the nearest sibling on each side. A sibling that is not a
				// FilterNode becomes null and is ignored.
				FilterNode prevFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// The previous sibling is checked first. With two filters on OrderDate, the second
				// sees a matching previous filter and becomes the upper bound (<=). The first sees
				// only a matching next filter and becomes the lower bound (>=). A middle filter
				// among three also becomes <=.
				if (prevFilter != null && prevFilter.BasedOn != null
					&& prevFilter.BasedOn.BasedOn == BasedOnType.Attribute
					&& prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)prevFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextFilter != null && nextFilter.BasedOn != null
					&& nextFilter.BasedOn.BasedOn == BasedOnType.Attribute
					&& nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
                condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

			condition = condition.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}
		#endregion

		/// <summary>
		/// Gives the variable the load event must reference. It matches the choice made when
		/// conditions are built: shared SearchText in native mode, otherwise this filter's own
		/// variable.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)this.GetVariableNameFromId("FilterVariable");
			else
				return (string)((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText");
		}

		#region IValidationNode implementation

		/// <summary>
		/// A string search requires BasedOn to resolve to CHARACTER, VARCHAR or LONGVARCHAR. Any
		/// other type adds a warning positioned at this node and fails validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType filterAttType = this.BasedOn.GetTypedObject((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model).Type;

				if (filterAttType != eDBType.CHARACTER && filterAttType != eDBType.VARCHAR && filterAttType != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}

			return true;
		}
		#endregion

        #region ISDLayoutGenerator

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Native rendering has no per-filter layout, so it throws. On-demand and fixed-position
        /// modes each copy their own container template. Any other mode value throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:                    
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);

                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));

                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
                
                default:
                   throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
                   
            }
        }

        /// <summary>
        /// ImportNode deep-copies the template into a new document so that the shared layout root
        /// is left unchanged. The copy's field content and control name are then rewritten, and its
        /// XML text is returned.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode filterNode = new XmlDocument().ImportNode(fieldContainerTable, true);

            UpdateFieldContent(filterNode);

            SDLayoutHelper.SetProperty(filterNode, "controlName", this.GetControlNameFromId("FieldContainer"));

            return filterNode.OuterXml;
        }

        /// <summary>
        /// Properties from a ControlInfo child, if one exists, are added to the dictionary. Without
        /// that child the dictionary stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {            
            // Add ControlInfo child properties
            ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
                controlInfo.SetControlInfoProperties(props);
        }

        /// <summary>
        /// The template must contain a data element bound to "&amp;FilterVariable", otherwise this
        /// throws. Its labelPosition (parsed case-insensitively, PlatformDefault when absent) and
        /// class attribute are carried into the generated variable markup.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]") as XmlNode;
            if (dataNode == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

            XmlAttributeCollection dataAttributes = dataNode.Attributes;
            XmlAttribute labelPosXmlAttr = dataAttributes["labelPosition"];
            LabelPositionEnum labelPos = LabelPositionEnum.PlatformDefault;
            if (labelPosXmlAttr != null)
            {
                labelPos = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPosXmlAttr.Value, true);
            }

            XmlAttribute htmlClassAttr = dataAttributes["class"];
            ClassType classType = null;
            if(htmlClassAttr != null)
            {
                classType = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, htmlClassAttr.Value);
            }

            Dictionary<string, object> props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);

            // On-demand filters bind the temporary variable in the layout. Fixed-position filters
            // bind the filter variable itself.
            string content = SDLayoutHelper.Variable(
                ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand) ? this.GetVariableNameFromId("TempFilterVariable") : this.GetVariableNameFromId("FilterVariable"),
                labelPos,
                Description,
                false,
                classType,
                true,
                InvisibleModeEnum.CollapseSpace,
                true,
                Description,
                null,
                props);

            // The parent's whole inner XML is replaced, so every element that shares the data
            // node's parent is replaced by the generated markup.
            dataNode.ParentNode.InnerXml = content;
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// This is a lazy iterator, so variables are only built when enumerated. FilterVariable is
        /// always yielded. TempFilterVariable is added only in on-demand mode. Both are typed the
        /// same way: from a domain when BasedOn is a domain, otherwise from an attribute.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            Variable filterVar = new Variable(varPart);

            if (this.BasedOn.BasedOn != BasedOnType.Domain)
                filterVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(
                    this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            else
                filterVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(
                    this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;

            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(filterVar, "FilterVariable");

            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                filterVar = new Variable(varPart);

                if (this.BasedOn.BasedOn != BasedOnType.Domain)
                    filterVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(
                        this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else
                    filterVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(
                        this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;

                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(filterVar, "TempFilterVariable");
            }
        }
        #endregion

        #region LayoutContainer helpers
        /// <summary>
        /// DATE and DATETIME filters prefer the date-specific container. If the layout lacks it,
        /// the generic TopFiltersFieldContainer is used; the result is null when neither table
        /// exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType filterAttrType = this.BasedOn.GetTypedObject((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model).Type;

            string containerName;
            if (filterAttrType == Jalnora.Genexus.Common.eDBType.DATE || filterAttrType == Jalnora.Genexus.Common.eDBType.DATETIME)
            {
                containerName = "TopFiltersDateFieldContainer";
            }
            else
            {
                containerName = "TopFiltersFieldContainer";
            }

            XmlNode containerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName));
            if (containerTable == null)
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");

            return containerTable;
        }

        /// <summary>
        /// This mirrors the fixed-position lookup for on-demand mode. The date-specific container
        /// falls back to OnDemandFiltersFieldContainer, and the result is null if neither table
        /// exists.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType filterAttrType = this.BasedOn.GetTypedObject((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model).Type;

            string containerName;
            if (filterAttrType == Jalnora.Genexus.Common.eDBType.DATE || filterAttrType == Jalnora.Genexus.Common.eDBType.DATETIME)
            {
                containerName = "OnDemandFiltersDateFieldContainer";
            }
            else
            {
                containerName = "OnDemandFiltersFieldContainer";
            }

            XmlNode containerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName));
            if (containerTable == null)
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");

            return containerTable;
        }
        #endregion

        #region ICustomizeWizardHelp implementation

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }

        #endregion
        #endregion

	}
}
