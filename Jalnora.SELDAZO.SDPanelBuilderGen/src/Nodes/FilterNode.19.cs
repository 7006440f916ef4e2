/*
 * Represents one filter in a panel designer's filters list, typically inside a grid node. It
 * exposes editable properties, supplies default values for the condition and the searched
 * attributes, checks its data, declares the variables it needs and builds layout XML for the
 * filter field. Most methods cast Parent to FiltersNode, so the node must sit directly under one.
 * Its VisualizationMode (Native, OnDemand or FixedPosition) decides which variable a condition
 * reads, whether a second temporary variable is declared, which layout template is copied, and
 * whether a layout can be built at all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.PropertyEditors;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
#pragma warning disable 618
	/// <summary>
	/// The Temp_{InternalName}, FilterContainer_{InternalName} and {InternalName} patterns name the
	/// temp variable, the field container control and the main filter variable. The code refers to
	/// them by id through GetVariableNameFromId and GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.HiddenInAll, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.WebVariable, ControlVisibilityType_Enum.HiddenInAll, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.HiddenInAll, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator,
        ISDLayoutGenerator, INoSkip
	{
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The caption shown for the node is its internal name, not its Description.
		/// </summary>
		public override string InternalCaption
		{
			get { return this.InternalName; }
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition, DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return this.GetPropertyValue< FilterTypeEnum >("FilterType"); }
			set { this.SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this list only for string-search filters. Its default comes from
		/// GetConditionAttributesDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]    
		public AttributeReferenceList ConditionAttributes
		{
			get { return this.GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { this.SetPropertyValue("ConditionAttributes", value); }
		}

		/// <summary>
		/// The default condition is built from InternalName, BasedOn, FilterType and
		/// ConditionAttributes through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]    
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition
		{
			get { return this.GetPropertyValue<ConditionType>("Condition"); }
			set { this.SetPropertyValue("Condition", value); }
		}

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
	    public bool NoSkip
	    {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

	    /// <summary>
	    /// Every property is visible except ConditionAttributes, which appears only when FilterType
	    /// is StringSearch.
	    /// </summary>
	    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
	    {
	        return propertyName != "ConditionAttributes" ||
	               this.FilterType == FilterTypeEnum.StringSearch;
	    }

		/// <summary>
		/// Returns true only when a non-null default was produced. ConditionAttributes always
		/// yields a list, possibly empty. A Standard filter always yields a ConditionType. A
		/// string-search filter yields a plain string, or null (and false) when it has no condition
		/// attributes. Other property names and filter types yield no default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
			}
			else if (propertyName == "Condition")
			{
				FilterTypeEnum filterType = this.FilterType;

				switch (filterType)
				{
					case FilterTypeEnum.Standard:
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
			else
			{
				value = null;
			}
			return value != null;
		}

		/// <summary>
		/// Seeds the list with the based-on attribute, whatever its type. When the filter sits in a
		/// grid that has a base table (or an unset grid type), it then adds the grid's string-typed
		/// attributes and the string attributes behind variables loaded from attributes. Entries
		/// are skipped when their key is already listed. Example: a filter on Name in a grid
		/// showing Name, Code (numeric) and City gives Name, City.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList refList = new AttributeReferenceList();

			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute att = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			    refList.ReferencedAttributes.Add(new KBObjectReference(att));
			}

            if (this.Parent is FiltersNode &&
                this.Parent.Parent is BaseGridNode)
            {
                BaseGridNode baseGrid = this.Parent.Parent as BaseGridNode;
                
                if (baseGrid.GridType == GridType_Enum.WithBaseTable ||
                    baseGrid.GridType == default(GridType_Enum))
                {
                    foreach (IGridAttributeNode gridAtt in baseGrid.GridAttributes)
                    {
                        Attribute att2 = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att2.Type) &&
                            refList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            refList.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    // Only grid variables that are based on an attribute and loaded from it are
                    // considered. Other variables have no attribute to search.
                    foreach (IGridVariableNode var in baseGrid.GridVariables.Where((v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute)))
                    {
                        Attribute att2 = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att2.Type) &&
                            refList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                        {
                            refList.ReferencedAttributes.Add(new KBObjectReference(att2));
                        }
                    }
                }
            }
			return refList;
		}

		/// <summary>
		/// Joins one like-clause per condition attribute with "or" and guards the whole expression
		/// with an emptiness check on the search variable. Example with attributes A (string) and B
		/// (numeric) and variable S: A like "%" + &amp;S + "%" or B.ToString() like "%" + &amp;S +
		/// "%" when not &amp;S.IsEmpty(). Returns null when no attributes are listed, so no default
		/// is offered.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel model = this.FormDesignerPart.Model;
			string searchVarName;
            List<string> conditions = new List<string>();

            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                // On-screen modes search this filter's own variable. Native mode uses the panel
                // root's shared SearchText variable.
                if (((FiltersNode)this.Parent).VisualizationMode != VisualizationModeEnum.Native) {
				    searchVarName = this.GetVariableNameFromId("FilterVariable");
                }
                else {
				    searchVarName = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");			
                }
                foreach (var refAtt in this.ConditionAttributes.ReferencedAttributes)
                {
                    Attribute att = refAtt.GetKBObject(model) as Attribute;
                    // Non-string attributes are converted with ToString() so that like can be
                    // applied to them.
                    if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        conditions.Add($"{att.Name}.ToString() like \"%\" + &{searchVarName} + \"%\"");
                    }
                    else
                    {
                        conditions.Add($"{att.Name} like \"%\" + &{searchVarName} + \"%\"");
                    }
                }

                return string.Join(" or ", conditions) + " when not &" + searchVarName + ".IsEmpty()";
            }

            return null;
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the supplied property bag rather than from the node,
        /// so the default follows the values being edited. If the filter is not based on an
        /// attribute, or has no name yet, the result is an empty ConditionType rather than null.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object value;
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute)
                value = new ConditionType(this.FormDesignerPart.KBObject, null);
            else
            {
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                    value = new ConditionType(this.FormDesignerPart.KBObject, null);
                else
                {
                    Attribute att = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);
                    string condition = null;
                    if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.Native)
                    {
                        condition = this.GetConditionForNativeFilter(att);
                    }
                    else
                    {
                        condition = this.GetConditionForInScreenFilter(basedOnRef, att);
                    }
                    value = new ConditionType(this.FormDesignerPart.KBObject, condition);
                }
            }
            return value;
        }

        /// <summary>
        /// For a string attribute, the template is the designer settings' StringSearch expression.
        /// Any other type gets a ToString() like-clause. Both get an emptiness guard.
        /// &lt;varName&gt; becomes the root SearchText variable and &lt;attName&gt; the attribute
        /// name, so a settings template may use the same placeholders.
        /// </summary>
        private string GetConditionForNativeFilter(Attribute att)
        {
            string condition;
            if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            condition = condition.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// Strings use the settings' StringSearch template. Dates and datetimes become a range when
        /// two adjacent filters share the attribute and keep the default condition. Example:
        /// consecutive filters F1 and F2 on the same date: F1's following sibling matches, so F1
        /// gets &gt;=, and F2's preceding sibling matches, so F2 gets &lt;=. The preceding-sibling
        /// test runs first, so a middle filter in a run of three gets &lt;=. Every other case is an
        /// equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
        {
            string condition;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                FilterNode precedingSibling = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode followingSibling = SelectSingleElement("following-sibling::*[1]") as FilterNode;
                if (precedingSibling != null &&
                    precedingSibling.BasedOn != null &&
                    precedingSibling.BasedOn.BasedOn == BasedOnType.Attribute &&
                    precedingSibling.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    precedingSibling.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (followingSibling != null &&
                         followingSibling.BasedOn != null &&
                         followingSibling.BasedOn.BasedOn == BasedOnType.Attribute &&
                         followingSibling.BasedOn.ObjKey == basedOnRef.ObjKey &&
                         followingSibling.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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
            // Unlike native mode, on-screen filters compare against this filter's own
            // FilterVariable.
            condition = condition.Replace("<varName>", this.GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// A string-search filter whose based-on type is not CHARACTER, VARCHAR or LONGVARCHAR adds
        /// a warning positioned on this node, and validation fails. Standard filters always pass.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
                if (type != eDBType.CHARACTER && type != eDBType.VARCHAR && type != eDBType.LONGVARCHAR)
                {
                    output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), 
                        MessageLevel.Warning, 
                        new FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Picks the same variable the default string-search condition uses: the filter's own
        /// variable, or in Native mode the root SearchText variable.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if (((FiltersNode)this.Parent).VisualizationMode != VisualizationModeEnum.Native)
            {
                return this.GetVariableNameFromId("FilterVariable");
            }
            else
            {				
                return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            }
        }

        /// <summary>
        /// Native filters are rendered by the platform, so asking for their layout throws. OnDemand
        /// and FixedPosition copy different template tables from layoutRoot. Any other mode throws
        /// as unknown.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (((FiltersNode)this.Parent).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    return this.GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                case VisualizationModeEnum.FixedPosition:
                    return this.GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        /// <summary>
        /// Deep-imports the template table into a new XmlDocument, so editing the copy leaves
        /// layoutRoot intact for other filters. The copy's field is then rewritten and renamed to
        /// this filter's FieldContainer control before the XML text is returned.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode doc = new XmlDocument().ImportNode(fieldContainerTable, true);
			this.UpdateFieldContent(doc);
			SDLayoutHelper.SetProperty(doc, "controlName", this.GetControlNameFromId("FieldContainer"));
			return doc.OuterXml;
		}

		/// <summary>
		/// Copies display settings from an optional ControlInfoNode child into props. Without such
		/// a child, props stays unchanged.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var controlInfo = GetChildByType< ControlInfoNode>();
			if(controlInfo != null)
			{	
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// The template marks the field with a data element whose attribute is the placeholder
		/// &amp;FilterVariable. Without it, the layout cannot be filled and an exception is thrown.
		/// The placeholder's labelPosition and class are carried over.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode item = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (item == null)
			{
			    throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			LabelPositionEnum labelPosition = LabelPositionEnum.PlatformDefault;
			XmlAttribute labelPositionAttribute = item.Attributes["labelPosition"];
			if (labelPositionAttribute != null)
			{
				// Parsing ignores case. A value that is not a LabelPositionEnum name makes
				// Enum.Parse throw.
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttribute.Value, true);
			}

            ClassType classType = null;
            XmlAttribute attribute = item.Attributes["class"];
            if (attribute != null)
            {
                classType = new ClassType(this.FormDesignerPart.Model, attribute.Value);
            }

            Dictionary<string, object> props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);

			string variableName;
			// OnDemand layouts bind the field to the temp variable. FixedPosition binds it to the
			// main filter variable.
			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				variableName = this.GetVariableNameFromId("TempFilterVariable");
			}
			else
			{
				variableName = this.GetVariableNameFromId("FilterVariable");
			}

			// Replaces the whole inner XML of the placeholder's parent, so anything else inside
			// that parent is replaced too. Description is passed both as the label and as a second
			// text argument.
			item.ParentNode.InnerXml = SDLayoutHelper.Variable(variableName, labelPosition, this.Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
		}

		/// <summary>
		/// Lazy iterator. FilterVariable is always yielded, typed by a domain when BasedOn refers
		/// to an object, otherwise by an attribute. The parent's mode is read only when enumeration
		/// continues past the first item. A second TempFilterVariable with the same typing is
		/// yielded only in OnDemand mode.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable filterVariable = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Object)
			{
				filterVariable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				filterVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(filterVariable, "FilterVariable");

			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempVariable = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Object)
				{
					tempVariable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					tempVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				}
				yield return new FormVariable(tempVariable, "TempFilterVariable");
			}
        }

        /// <summary>
        /// Date and datetime filters prefer a dedicated date container table. If the layout has
        /// none, the general TopFiltersFieldContainer is used. The result is null if neither table
        /// exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            string controlName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            XmlNode selectedNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (null != selectedNode)
            {
                return selectedNode;
            }
            return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Same selection as the fixed-position variant, using the OnDemand container names.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            string controlName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            XmlNode selectedNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (null != selectedNode)
            {
                return selectedNode;
            }
            return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }

        public override int GetHelpPageId()
        {
            return 20008;
        }
	}
#pragma warning restore 618
}
