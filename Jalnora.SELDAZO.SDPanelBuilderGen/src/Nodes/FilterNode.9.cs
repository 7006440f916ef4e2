/*
 * Represents one filter inside a filters node and works out its defaults, variables and layout. It
 * builds default filter conditions as expression strings from the BasedOn object, the FilterType
 * and the parent FiltersNode's VisualizationMode. In Native mode conditions use the root element's
 * shared "SearchText" variable; in other modes they use the filter's own "FilterVariable".
 * GetVariables declares the variables that those conditions and layouts name, and OnDemand mode
 * adds a second, temporary variable. GetLayout copies a field-container table from a layout
 * template and swaps the "&FilterVariable" placeholder for generated variable markup.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Genexus.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// These class-level definitions register the ids "TempFilterVariable", "FilterVariable" and
	/// "FieldContainer". GetVariableNameFromId and GetControlNameFromId resolve those ids later.
	/// Each id carries a name pattern built on InternalName, such as "Temp_{InternalName}".
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.VisibleAndGenerated, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Block, ControlVisibilityType_Enum.InvisibleAndGenerated, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.VisibleAndGenerated, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, INoSkip, ISDLayoutGenerator
	{
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}

		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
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
		/// The default list is recomputed from InternalName. Visibility is decided by
		/// IsVisibleProperty, which shows this property only for StringSearch filters.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("FilterType")]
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

		/// <summary>
		/// The default condition depends on all four listed properties, so changing any of them can
		/// produce a different default expression.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[Category("Form"), DefaultValue(false), NodePropertyDefinition]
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
		/// Only ConditionAttributes is ever hidden, and only when FilterType is not StringSearch.
		/// Every other property name returns true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return !(propertyName == "ConditionAttributes") || FilterType == FilterTypeEnum.StringSearch;
		}

		/// <summary>
		/// Returns false when no default could be built. For example, Condition on a StringSearch
		/// filter with an empty ConditionAttributes list gets a null string. The Standard branch
		/// always yields a ConditionType object, so it always returns true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			FilterTypeEnum filterType;
			value = null;
			if (propertyName == "ConditionAttributes")
			{
				value = this.GetConditionAttributesDefaultValue();
			}
			else if (propertyName == "Condition")
			{
				filterType = this.FilterType;
				if (filterType == FilterTypeEnum.Standard)
				{
					value = this.GetStandardConditionDefaultValue(properties);
				}
				else if (filterType == FilterTypeEnum.StringSearch)
				{
					value = this.GetStringSearchConditionDefaultValue();
				}
			}
			return value != null;
		}

		/// <summary>
		/// Builds the default search list in order. The BasedOn attribute comes first, if the
		/// filter is based on an attribute. Next come the string attributes of a parent grid that
		/// has a base table. Last come the string attributes behind grid variables loaded from an
		/// attribute. Entries are compared by EntityKey, so an attribute reached by two routes
		/// appears once, at its first position.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList result = new AttributeReferenceList();

			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute attribute = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				result.ReferencedAttributes.Add(new KBObjectReference(attribute));
			}

			FiltersNode filtersNode = Parent as FiltersNode;
			if (filtersNode != null && filtersNode.Parent is BaseGridNode)
			{
				BaseGridNode gridNode = filtersNode.Parent as BaseGridNode;
				if (gridNode.GridType == GridType_Enum.WithBaseTable)
				{
					foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
					{
						Attribute gridAttribute = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
						// Comparing by EntityKey keeps the BasedOn attribute from being added
						// again when the grid also shows it.
						if (gridAttribute.Type.IsStringDataType() &&
							result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						{
							result.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}
					IEnumerable<IGridVariableNode> vars = gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);
					foreach (IGridVariableNode var in vars)
					{
						Attribute currAtt = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
						if (currAtt.Type.IsStringDataType() &&
							result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						{
							result.ReferencedAttributes.Add(new KBObjectReference(currAtt));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Joins one "like" clause per attribute with " or " and guards the whole expression with
		/// an IsEmpty test. For example, attributes Name (string) and Code (numeric) with variable
		/// Search produce: Name like "%" + &amp;Search + "%" or Code.ToString() like "%" +
		/// &amp;Search + "%" when not &amp;Search.IsEmpty(). Returns null when the list is empty.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			string firstExpressionString;

			if (ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = (KBModel)FormDesignerPart.Model;

				// In Native mode every filter searches the single "SearchText" variable of the
				// root element. Otherwise each filter compares against its own variable.
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					firstExpressionString = this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
				}
				else
				{
					firstExpressionString = this.GetVariableNameFromId("FilterVariable");
				}

				var expressionStringParts = new List<string>();

				foreach (KBObjectReference reference in ConditionAttributes.ReferencedAttributes)
				{
					Attribute att = (Attribute)reference.GetKBObject(model);
					if (att.Type.IsStringDataType())
					{
						expressionStringParts.Add(att.Name + " like \"%\" + &" + firstExpressionString + " + \"%\"");
					}
					else
					{
						expressionStringParts.Add(att.Name + ".ToString() like \"%\" + &" + firstExpressionString + " + \"%\"");
					}
				}

				return string.Join(" or ", expressionStringParts) + " when not &" + firstExpressionString + ".IsEmpty()";
			}
			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag rather than from this
		/// node's properties. The result is therefore based on the values being resolved. If the
		/// filter is not based on an attribute, or InternalName is empty, it returns a
		/// ConditionType with a null condition.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			BasedOnReference basedOnRef;
			string condition;
			Attribute att;

			basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				return new ConditionType(this.FormDesignerPart.KBObject, null);
			}

			att = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
			{
				condition = this.GetConditionForNativeFilter(att);
			}
			else
			{
				condition = this.GetConditionForInScreenFilter(basedOnRef, att);
			}
			return new ConditionType(this.FormDesignerPart.KBObject, condition);
		}

		/// <summary>
		/// Strings use the StringSearch template from the designer settings. Other types are
		/// converted with ToString and matched with like. For example, attribute Total and search
		/// variable SearchText give: Total.ToString() like "%"+&amp;SearchText+"%" when not
		/// &amp;SearchText.IsEmpty(). Placeholders are filled after the template is chosen.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			String condition;

			if (att.Type.IsStringDataType())
			{
				condition = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}

			condition = condition.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Strings use the settings template, and non-date types use equality. Date and DateTime
		/// filters pair up with an adjacent filter on the same attribute, and only while that
		/// neighbour's Condition is still at its default. For example, with two consecutive filters
		/// on OrderDate, the first sees its follower and gets OrderDate &gt;= &amp;Var, and the
		/// second sees its predecessor and gets OrderDate &lt;= &amp;Var. Together they form a
		/// from/to range.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string condition;
			FilterNode prevFilter;
			FilterNode nextFilter;
			#region Attribute
			eDBType attType = att.Type;
			if (attType.IsStringDataType())
			{
				condition = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (attType == eDBType.DATE || attType == eDBType.DATETIME)
			{
				// Only the immediate siblings are examined. A sibling that is not a FilterNode
				// becomes null and breaks the pairing.
				prevFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				// The preceding sibling is tested first. In a run of three matching filters, the
				// middle one therefore gets <= even though a matching follower also exists.
				if (prevFilter != null && prevFilter.BasedOn != null && prevFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
					prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((PropertyManager.PropertySpecDescriptor)prevFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
					nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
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
			#endregion
			// Both placeholders appear in every template above. "<varName>" may occur several
			// times, and Replace substitutes every occurrence.
			condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);
			return condition;
		}

		/// <summary>
		/// Returns the variable that holds this filter's value. That is the shared "SearchText"
		/// variable in Native mode and the filter's own "FilterVariable" in every other mode.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				return GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
		}
		#region Validations
		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn object must be CHARACTER,
		/// LONGVARCHAR or VARCHAR. Otherwise an error tied to this node's designer position is
		/// added and false is returned. Filters of every other type pass.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType att = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
				if (att != eDBType.CHARACTER && att != eDBType.LONGVARCHAR && att != eDBType.VARCHAR)
				{
					output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
			}
			return true;
		}
        #endregion
        #region Layouts
        /// <summary>
        /// Native rendering has no per-filter layout, so it throws. OnDemand and FixedPosition
        /// differ only in which template table they start from.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch ((Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    {
                        throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                    }
                case VisualizationModeEnum.OnDemand:
                    {
                        XmlNode fieldContainerTable = GetOnDemandFieldContainerTableLayoutControlName(layoutRoot);
                        return GetLayoutForOnScreenFilter(fieldContainerTable);
                    }
                case VisualizationModeEnum.FixedPosition:
                    {
                        XmlNode fieldContainerTable = GetTopFieldContainerTableLayoutControlName(layoutRoot);
                        return GetLayoutForOnScreenFilter(fieldContainerTable);
                    }
                default:
                    {
                        throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
                    }
            }
        }

        /// <summary>
        /// The table is deep-copied into a new XmlDocument, so the template passed in is not
        /// changed. The same template can then serve every filter.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode copy = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(copy);
            SDLayoutHelper.SetProperty(copy, "controlName", GetControlNameFromId("FieldContainer"));
            return copy.OuterXml;
        }
        #region HelperLayoutsMethods
        
        /// <summary>
        /// The ControlInfoNode child is optional. Without it, props stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Looks for the "&amp;FilterVariable" placeholder data element. Its labelPosition and
        /// class attributes are carried over into the generated variable markup. The placeholder's
        /// parent gets its whole inner XML replaced, so any siblings of the data element are
        /// dropped as well. A template without the placeholder raises SDPanelDesignerException.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode nodeToUpdate = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (nodeToUpdate != null)
            {
                var attributes = nodeToUpdate.Attributes;
                LabelPositionEnum position = LabelPositionEnum.PlatformDefault;
                XmlAttribute labelPosition = attributes["labelPosition"];
                if (labelPosition != null)
                {
                    // Parsing ignores case. A labelPosition value that names no LabelPositionEnum
                    // member makes Enum.Parse throw ArgumentException.
                    position = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPosition.Value, true);
                }
                ClassType class_ = null;
                XmlAttribute classAttribute = attributes["class"];
                if (classAttribute != null)
                {
                    class_ = new ClassType(this.FormDesignerPart.Model, classAttribute.Value);
                }

                Dictionary<string, object> props = new Dictionary<string, object>();

                AddControlInfoToProperties(props);
                object oVariableName;

                // In OnDemand mode the layout shows the temporary variable, while the conditions
                // built above read "FilterVariable".
                if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    oVariableName = GetVariableNameFromId("TempFilterVariable");
                }
                else
                {
                    oVariableName = GetVariableNameFromId("FilterVariable");
                }
                string text = SDLayoutHelper.Variable(oVariableName, position, Description, false,
                    class_, true, InvisibleModeEnum.CollapseSpace, true,
                    Description, null, props);
                nodeToUpdate.ParentNode.InnerXml = text;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }
        }
        #endregion

        /// <summary>
        /// Runs as an iterator, so the variables are only built when the result is enumerated. It
        /// yields "FilterVariable", typed by the BasedOn domain or attribute. In OnDemand mode it
        /// also yields a separate "TempFilterVariable" of the same type.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            }
            else
            {
                variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
            }
            yield return new FormVariable(variable, "FilterVariable");

            if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                // A new Variable is created here, so the two FormVariables do not share one
                // instance.
                variable = new Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
                }
                else
                {
                    variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
                }
                yield return new FormVariable(variable, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Date and DateTime filters prefer "TopFiltersDateFieldContainer". If the template lacks
        /// it, the generic "TopFiltersFieldContainer" is used. The method returns null when neither
        /// table exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            XmlNode fieldContainerTable;
            string controlName;
            eDBType attType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            switch (attType)
            {
                case eDBType.DATE:
                case eDBType.DATETIME:
                    controlName = "TopFiltersDateFieldContainer";
                    break;
                default:
                    controlName = "TopFiltersFieldContainer";
                    break;
            }
            fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (fieldContainerTable != null)
            {
                return fieldContainerTable;
            }
            return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Mirrors the top-filters lookup for on-demand templates, falling back from the
        /// date-specific table to "OnDemandFiltersFieldContainer".
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            XmlNode fieldContainerTable;
            string controlName;
            eDBType attType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            switch (attType)
            {
                case eDBType.DATE:
                case eDBType.DATETIME:
                    controlName = "OnDemandFiltersDateFieldContainer";
                    break;
                default:
                    controlName = "OnDemandFiltersFieldContainer";
                    break;
            }
            fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (fieldContainerTable != null)
            {
                return fieldContainerTable;
            }
            return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }
        #endregion
        /// <summary>
        /// Returns a fixed help page id for filter nodes.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
