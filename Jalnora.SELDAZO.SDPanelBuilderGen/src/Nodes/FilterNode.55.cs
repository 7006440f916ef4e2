/*
 * Describes one filter of a panel designer's filter list and produces what that filter needs for
 * code generation. It supplies defaults for its editable properties, among them a generated search
 * condition. It also declares the variables the filter uses and builds the filter's layout XML.
 * Most outputs depend on the parent FiltersNode's VisualizationMode. Native mode searches through
 * the root element's shared "SearchText" variable and cannot produce a layout. OnDemand and
 * FixedPosition modes use the filter's own "FilterVariable"; OnDemand also adds a
 * "TempFilterVariable" bound in the layout. Condition defaults are chosen from FilterType and the
 * data type of the based-on attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare a Table control named "FilterContainer_{InternalName}" and the two
	/// variables "Temp_{InternalName}" and "{InternalName}". Code below reaches these through the
	/// ids "FieldContainer", "TempFilterVariable" and "FilterVariable".
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Preview, "FilterContainer_{InternalName}", false)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.All, "Temp_{InternalName}", true)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.All, "{InternalName}", true)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        /// <summary>
        /// The caption shown for the node is its internal name, which is also what the variable
        /// name templates are built from.
        /// </summary>
        public override string InternalCaption 
        { 
            get 
            { 
                return InternalName; 
            } 
        }

		#region VisualProperties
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

		[NodePropertyDefinition(NotNull=true)]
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
		/// Only shown for StringSearch filters (see IsVisibleProperty), and defaulted from the
		/// based-on attribute plus the string attributes of an enclosing grid.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("FilterType")]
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


        /// <summary>
        /// The default is computed by GetDefaultValue, which reads the properties named in the
        /// resolver below.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType Condition
		{
			get
			{
				return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");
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

        #endregion

        /// <summary>
        /// Hides ConditionAttributes unless the filter is a StringSearch; every other property
        /// stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
                if (propertyName == "ConditionAttributes")
				{
                    return (this.FilterType == FilterTypeEnum.StringSearch);
				}
			return true;
		}

		#region Defaults

		/// <summary>
		/// Returns true only when a default was produced. A Standard filter always produces a
		/// ConditionType, even an empty one. A StringSearch filter produces a condition string only
		/// when ConditionAttributes is not empty.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			value = null;

			if (propertyName == "Condition")
			{
				FilterTypeEnum filterType = this.FilterType;

				if (filterType == FilterTypeEnum.Standard)
				{
                    value = GetStandardConditionDefaultValue(properties);
				}
				else if (filterType == FilterTypeEnum.StringSearch)
				{
                    value = GetStringSearchConditionDefaultValue();
                }
            }
			else if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
			}
			return (value != null);
		}

		/// <summary>
		/// Builds the attribute list in order. The filter's own based-on attribute comes first,
		/// then string-typed grid attributes, then string-typed attribute-based grid variables that
		/// load from their attribute. Any attribute whose key is already in the list is skipped.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attList = new AttributeReferenceList();
			KBModel model = this.FormDesignerPart.Model;

			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute basedOnAttribute = KBObject.Get(model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				attList.ReferencedAttributes.Add(new KBObjectReference(basedOnAttribute));
			}

			// Grid columns are only added when this filter sits in a FiltersNode directly under a
			// grid whose type has a base table.
			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode gridNode = this.Parent.Parent as BaseGridNode;
				
				if (gridNode.GridType == GridType_Enum.WithBaseTableOnlyAttributes ||
					gridNode.GridType == GridType_Enum.WithBaseTableWithVariables ||
					gridNode.GridType == GridType_Enum.WithBaseTableWithAttributes)
				{
					/* Conentido del filtro = Atributos de la grid */
					foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) &&
							attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						{
							attList.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}

                    // Grid variables count only when they are based on an attribute and load their
                    // value from it; duplicates are checked against the variable's based-on key.
                    foreach (IGridVariableNode gridVar in gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = gridVar.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) &&
                            attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
                        {
                            attList.ReferencedAttributes.Add(new KBObjectReference(att));
                        }
                    }
                }
			}

			return attList;
		}

        /// <summary>
        /// Produces one like-clause per condition attribute, joined with " or " and guarded by a
        /// single emptiness check. Example: with attributes Name (string) and Code (numeric) and
        /// variable Search, the result is Name like "%" + &amp;Search + "%" or Code.ToString() like
        /// "%" + &amp;Search + "%" when not &amp;Search.IsEmpty().
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            KBModel model;
            string varName;
            List<string> conditions;
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                model = this.FormDesignerPart.Model;

                // Native filters search through the panel-wide SearchText variable; on-screen
                // filters use this filter's own variable.
                if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    varName = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                }
                else
                {
                    varName = (string)this.GetVariableNameFromId("FilterVariable");
                }

                conditions = new List<string>();

                foreach (var att in ConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute atribute = (Jalnora.Genexus.Common.Objects.Attribute)att.GetKBObject(model);
                    // Non-string attributes are converted with ToString() so the like comparison
                    // still applies.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(atribute.Type))
                    {
                        conditions.Add(atribute.Name + " like \"%\" + &" + varName + " + \"%\"");
                    } 
                    else
                    {
                        conditions.Add(atribute.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
                    }
                }

				return string.Join(" or ", conditions) + " when not &" + varName + ".IsEmpty()";
            }

            return null;
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the supplied property bag rather than from this
        /// node, so the values currently being edited are used. Without an attribute base or a
        /// name, it returns a ConditionType with null text.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object conditionDefaultValue;

            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
				string condition;
				// The parent's visualization mode decides the condition shape: native search over
				// SearchText, or a per-filter comparison.
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					condition = GetConditionForNativeFilter(att);
				}
				else
				{
					condition = GetConditionForInScreenFilter(basedOn, att);
				}
				conditionDefaultValue = new ConditionType(this.FormDesignerPart.KBObject, condition);
			}
			else
			{
				conditionDefaultValue = new ConditionType(this.FormDesignerPart.KBObject, (string)null);
			}

			return conditionDefaultValue;
	}


        #endregion

        /// <summary>
        /// String attributes take the StringSearch template from the designer settings. Other types
        /// are matched as text with a contains pattern. The &lt;varName&gt; and &lt;attName&gt;
        /// placeholders are replaced last, so the settings template may use them too.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }

            condition = condition.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);

            return condition;
        }

        /// <summary>
        /// String attributes use the settings search template and most other types an equality
        /// test. Date and timestamp filters form ranges with adjacent filters on the same
        /// attribute. For two neighbouring date filters A then B on the same attribute, both with
        /// default conditions, A sees its next sibling as partner and gets &gt;=. B sees its
        /// previous sibling and gets &lt;=.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
            string condition;

            FilterNode previousSibbling;
            FilterNode nextSibbling;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.TIMESTAMP)
            {
                previousSibbling = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                nextSibbling = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // The previous sibling is checked first, so a filter with partners on both sides
                // gets the upper bound <=.
                if (IsRangePartner(previousSibbling, basedOnRef))
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (IsRangePartner(nextSibbling, basedOnRef))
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

		/// <summary>
		/// A sibling is a range partner only if it is a FilterNode based on the same attribute key
		/// and its Condition is still the default value. An edited condition breaks the pairing.
		/// </summary>
		private static bool IsRangePartner(FilterNode sibbling, BasedOnReference basedOnRef)
		{
			return sibbling != null &&
				sibbling.BasedOn != null &&
				sibbling.BasedOn.BasedOn == BasedOnType.Attribute &&
				sibbling.BasedOn.ObjKey == basedOnRef.ObjKey &&
				((PropertyManager.PropertySpecDescriptor)sibbling.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue;
		}

		/// <summary>
		/// Follows the same variable choice as condition generation, so load-event code refers to
		/// the variable the conditions test.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if (((this.Parent as FiltersNode).VisualizationMode) != VisualizationModeEnum.Native)
			{
				return (string)this.GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
        }

        #region Validations

        /// <summary>
        /// Only StringSearch filters are checked: their based-on type must be CHARACTER,
        /// LONGVARCHAR or VARCHAR, otherwise an error positioned at this node is reported. Other
        /// filter types always pass.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            eDBType searchTextType;

            if (this.FilterType == FilterTypeEnum.StringSearch)
            {
                searchTextType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                if (searchTextType == eDBType.CHARACTER || searchTextType == eDBType.LONGVARCHAR || searchTextType == eDBType.VARCHAR)
                { 
                    return true;
                }
                else
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Native rendering has no layout of its own and throws. The on-screen modes copy a field
        /// container table from the layout template that matches the based-on type. Any other mode
        /// throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (((this.Parent as FiltersNode).VisualizationMode))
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
        /// The container is deep-copied into a new document, so the template under layoutRoot is
        /// left unchanged. The copy's "&amp;FilterVariable" placeholder is then replaced. The copy
        /// takes this filter's FieldContainer control name and is returned as XML text.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode layoutNode = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(layoutNode);
            SDLayoutHelper.SetProperty(layoutNode, "controlName", (string)this.GetControlNameFromId("FieldContainer"));

            return layoutNode.OuterXml;
        }

        /// <summary>
        /// Custom properties come from a ControlInfoNode child when one exists; otherwise the
        /// dictionary stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoDesigner = base.GetChildByType<ControlInfoNode>();
            if (controlInfoDesigner != null)
            {
                controlInfoDesigner.SetControlInfoProperties(props);
            }
        }

		/// <summary>
		/// Finds the data element bound to the "&amp;FilterVariable" placeholder and throws if the
		/// template has none. It keeps that element's label position and class, then rewrites the
		/// surrounding element with the generated variable field.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode layoutNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (layoutNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			LabelPositionEnum labelPosition;
			XmlAttribute labelPositionXmlAttribute = layoutNode.Attributes["labelPosition"];
			if (labelPositionXmlAttribute == null)
			{
				labelPosition = LabelPositionEnum.None;
			}
			else
			{
				// The match is case-insensitive; a value that names no LabelPositionEnum member
				// makes Enum.Parse throw.
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionXmlAttribute.Value, true);
			}

			XmlAttribute classAttribute = layoutNode.Attributes["class"];
			ClassType classType;
			if (classAttribute != null)
			{
				classType = new ClassType(this.FormDesignerPart.Model, classAttribute.Value);
			}
			else
			{
				classType = null;
			}

			VisualizationModeEnum visMode = (this.Parent as FiltersNode).VisualizationMode;

			Dictionary<string, object> props = new Dictionary<string, object>();
			this.AddControlInfoToProperties(props);

			// OnDemand filters bind the temporary variable in the layout, while other modes bind
			// the filter variable itself.
			string layout = SDLayoutHelper.Variable(
					(visMode == VisualizationModeEnum.OnDemand) ? this.GetVariableNameFromId("TempFilterVariable") : this.GetVariableNameFromId("FilterVariable"), // variable
					labelPosition,								// label position
					Description,								// label
					false,										// is readonly
					classType,									// class
					true,										// lines visible
					InvisibleModeEnum.CollapseSpace,			// invisible mode
					true,										// line break before field
					Description,								// field tooltip
					null,										// hint
					props);											// custom properties

			// Replaces the whole content of the placeholder's parent, not just the data element.
			layoutNode.ParentNode.InnerXml = layout;
		}

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Lazily yields the filter variable and, for OnDemand filters, a temporary variable of the
        /// same type. Both take their type from a domain when BasedOn is a domain, and from an
        /// attribute in every other case.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
			KBModel model = this.FormDesignerPart.Model;
			Genexus.Common.Variable var = new Genexus.Common.Variable(varPart);

			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			yield return new FormVariable(var, "FilterVariable");

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var = new Genexus.Common.Variable(varPart);

				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					var.DomainBasedOn = KBObject.Get(model, this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					var.AttributeBasedOn = KBObject.Get(model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}

				yield return new FormVariable(var, "TempFilterVariable");
			}
        }

        #endregion

        #region Generator private methods

        /// <summary>
        /// Date and timestamp filters prefer the date-specific top container and fall back to the
        /// generic one. The result is null when neither table is present.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
			string id;
			Genexus.Common.eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			
			if (type == Genexus.Common.eDBType.DATE || type == Genexus.Common.eDBType.TIMESTAMP)
			{
				id = "TopFiltersDateFieldContainer";
			}
			else
			{
				id = "TopFiltersFieldContainer";
			}

			XmlNode tableLayoutControl = (layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", id)));
			if (tableLayoutControl != null)
				return tableLayoutControl;
			
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

        /// <summary>
        /// Same lookup as the top container, using the on-demand table names, with the same
        /// fallback and null result.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
			string id;
			Genexus.Common.eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			
			if (type == Genexus.Common.eDBType.DATE || type == Genexus.Common.eDBType.TIMESTAMP)
			{
				id = "OnDemandFiltersDateFieldContainer";
			}
			else
			{
				id = "OnDemandFiltersFieldContainer";
			}

			XmlNode tableLayoutControl = (layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", id)));
			if (tableLayoutControl != null)
				return tableLayoutControl;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		#endregion

		public override int GetHelpPageId()
		{
            return 20008;
		}
    }
}
