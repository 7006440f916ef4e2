/*
 * Represents a filter in a panel designer. It builds default query conditions from the attribute
 * or domain the filter is based on, declares the variables that hold the user's filter input, and
 * emits the filter's layout XML. Much of the behaviour depends on the parent FiltersNode's
 * VisualizationMode. Native mode reads the root element's SearchText variable, other modes read
 * this node's FilterVariable, and OnDemand also declares and binds TempFilterVariable.
 * GetDefaultValue chooses a private builder by property name and filter type, and each builder
 * resolves attributes through FormDesignerPart.Model. Several members cast Parent straight to
 * FiltersNode, so they require the node to sit under one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa;
using LanviRa.Resources;
using SELDAZOCommon= Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using SELDAZOCommonHelpers = SELDAZOCommon.Helpers.Helpers;

	/// <summary>
	/// Represents the 'Filter' node type.
	/// </summary>
#pragma warning disable CS0618  //These elements corresponds to ControlDefAttribute, which is obsolete.
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("FieldContainer", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Always, "FilterContainer_{InternalName}", false)]
#pragma warning restore CS0618
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.ControlAttribute, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.ControlAttribute, "Temp_{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		#region Properties (Persistent)

		/// <summary>
		/// Gets the caption.
		/// </summary>
		/// <value></value>
		public override string InternalCaption
		{
			// The designer caption is the internal name, matching CaptionProperties =
			// "InternalName" in the NodeDefinition attribute.
			get { return InternalName; }
		}

		/// <summary>
		/// Gets or sets the description used in the generated SD Panel layout.
		/// </summary>
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Gets or sets a value determining the attribute or field with which is created the filter
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Gets or sets a value determining if it is a Standard filter or a string search filter
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// Gets or sets a value determining the attributes which are used to make the string search
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		/// <summary>
		/// Gets or sets a value determining which condition should be used
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// Gets or sets a value that determines if it should be skipped when filling in screen
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		#endregion

		#region Public interface

		/// <summary>
		/// Call this method to check if the property should be visible.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="propertyBag">The property bag values.</param>
		/// <returns>
		/// 	<c>true</c> if the property is visible; otherwise, <c>false</c>.
		/// </returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ConditionAttributes has a visibility rule: it is shown when this node's current
			// FilterType is StringSearch, and every other property name is visible. The
			// propertyBag argument plays no part in the decision.
			return propertyName != "ConditionAttributes" || this.FilterType == FilterTypeEnum.StringSearch;
		}

		/// <summary>
		/// Call this method to get the default value for a property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="properties">The property bag values.</param>
		/// <param name="value">The returned value.</param>
		/// <returns>
		///   <c>true</c> if a default value exists; otherwise, <c>false</c>.
		/// </returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// A null value means "no default", and the return value at the end is derived from
			// that.
			FilterTypeEnum filterType;
			if (propertyName == "ConditionAttributes")
			{
				value = this.GetConditionAttributesDefaultValue();
			}
			else if (propertyName == "Condition")
			{
				filterType = this.FilterType;

				// The filter type comes from the node itself, while the Standard builder reads
				// BasedOn and InternalName from the supplied property bag.
				if (filterType == FilterTypeEnum.Standard)
				{
					value = this.GetStandardConditionDefaultValue(properties);
				}
				else if (filterType == FilterTypeEnum.StringSearch)
				{
					value = this.GetStringSearchConditionDefaultValue();
				}
				else
				{
					value = null;
				}
			}
			else
			{
				value = null;
			}

			// Standard filters always get a ConditionType object, even one with null text, so they
			// report true. StringSearch filters with no condition attributes get null and report
			// false.
			return value != null;
		}

		/// <summary>
		/// Gets the attributes which conform the default condition
		/// </summary>
		/// <returns>The attribute which are used to make the condition</returns>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList confAttributes;
			KBModel model;
			BaseGridNode baseGridNode;

			// Builds the default attribute list. It starts with the BasedOn attribute, then, for a
			// base-table grid, appends the grid's string attributes and string attribute-loaded
			// variables. Example: BasedOn A (string) in a grid showing A, B (string) and C
			// (numeric) yields [A, B].
			confAttributes = new AttributeReferenceList();
			model = this.FormDesignerPart.Model;

			// The BasedOn attribute is added without a type check, so a non-string attribute can
			// head the list; GetStringSearchConditionDefaultValue handles such entries with
			// ToString().
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				var att = KBObject.Get(model, (EntityKey)this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				confAttributes.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			if (this.Parent is FiltersNode)
			{
				// The expected nesting is grid, then FiltersNode, then this filter, so the grid is
				// the grandparent.
				baseGridNode = this.Parent.Parent as BaseGridNode;

				// With no grid, or a grid without a base table, the list holds at most the BasedOn
				// attribute.
				if (baseGridNode != null && baseGridNode.GridType == GridType_Enum.WithBaseTable)
				{
					foreach (var gridAtt in baseGridNode.GridAttributes)
					{
						var attRef = (KBObjectReference)gridAtt.Attribute;
						var att = attRef.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

						// Comparing entity keys keeps each attribute once, including the BasedOn
						// attribute added first.
						if (SELDAZOCommonHelpers.IsStringDataType(att.Type) && confAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != attRef.EntityKey))
						{
							confAttributes.ReferencedAttributes.Add(attRef);
						}
					}

					// Only variables that are based on an attribute and loaded from it are
					// considered, and each is matched by its BasedOn key.
					foreach (IGridVariableNode gridVar in baseGridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						var att = gridVar.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

						if (SELDAZOCommonHelpers.IsStringDataType(att.Type) && confAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != (EntityKey)gridVar.BasedOn.ObjKey))
						{
							confAttributes.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return confAttributes;
		}

		/// <summary>
		/// Gets the condition for string searchs from the string search value entered by application user
		/// </summary>
		/// <returns></returns>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel model;
			string variableName;
			List<string> attributeConditions;

			// An empty ConditionAttributes list yields null, which GetDefaultValue reports as "no
			// default".
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				model = this.FormDesignerPart.Model;

				// Native filters search through the root element's shared SearchText variable
				// rather than a per-filter variable.
				if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.Native)
				{
					variableName = (string)((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("SearchText");
				}
				else
				{
					variableName = (string)this.GetVariableNameFromId("FilterVariable");
				}

				// Each attribute becomes a substring match. For string A, numeric B and variable V
				// the result is: A like "%" + &V + "%" or B.ToString() like "%" + &V + "%" when
				// not &V.IsEmpty().
				attributeConditions = new List<string>();
				foreach (KBObjectReference refAtt in this.ConditionAttributes.ReferencedAttributes)
				{
					var att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model);

					if (SELDAZOCommonHelpers.IsStringDataType(att.Type))
					{
						attributeConditions.Add(String.Concat(att.Name, " like \"%\" + &", variableName, " + \"%\""));
					}
					else
					{
						attributeConditions.Add(String.Concat(att.Name, ".ToString() like \"%\" + &", variableName, " + \"%\""));
					}
				}

				// The trailing when clause applies the whole or-chain only while the search
				// variable is not empty.
				return String.Concat(String.Join(" or ", attributeConditions), " when not &", variableName, ".IsEmpty()");
			}

			return null;
		}

		/// <summary>
		/// Gets the condition for standard filters
		/// </summary>
		/// <param name="properties">Properties</param>
		/// <returns>The condition for standard filters</returns>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			BasedOnReference baseOnRef;
			string defValue;

			// BasedOn and InternalName come from the property bag passed in, not from this node's
			// own properties.
			baseOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			// Domain-based or unnamed filters get a ConditionType with null text rather than null,
			// so a default is still reported.
			if (baseOnRef == null || baseOnRef.BasedOn != BasedOnType.Attribute || String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				return new ConditionType(this.FormDesignerPart.KBObject, (string)null);
			}

			// This is a hard cast: the BasedOn key must resolve to an Attribute here.
			var att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, (EntityKey)baseOnRef.ObjKey);

			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.Native)
			{
				defValue = this.GetConditionForNativeFilter(att);
			}
			else
			{
				defValue = this.GetConditionForInScreenFilter(baseOnRef, att);
			}

			return new ConditionType(this.FormDesignerPart.KBObject, defValue);
		}

		/// <summary>
		/// Gets the condition for native filters
		/// </summary>
		/// <param name="att">The attribute</param>
		/// <returns>The condition for native filters</returns>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string result;

			// String attributes use the StringSearch template from the designer settings, and any
			// <attName> or <varName> in it is replaced below like the built-in text.
			if (SELDAZOCommonHelpers.IsStringDataType(att.Type))
			{
				result = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				result = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}

			// Placeholders are substituted only after the template is chosen, so both branches
			// share this step; the variable is the root's SearchText.
			result = result.Replace("<varName>", (string)((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("SearchText"));
			result = result.Replace("<attName>", att.Name);

			return result;
		}

		/// <summary>
		/// Gets the condition for In Screen Filters
		/// </summary>
		/// <param name="basedOnRef">The attribute dependeing on which the condition is made</param>
		/// <param name="att">The attribute</param>
		/// <returns>The condition</returns>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			FilterNode sourceFilter, targetFilter;
			string result;

			// String attributes use the same settings template as native filters, but the variable
			// is this node's FilterVariable.
			if (SELDAZOCommonHelpers.IsStringDataType(att.Type))
			{
				result = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Only the immediately adjacent sibling nodes are inspected, and each is used only
				// if it is itself a FilterNode.
				sourceFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				targetFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// If the previous filter targets the same attribute and still has a default
				// Condition, this node is the upper bound of a range. Two consecutive date filters
				// on D become D >= &V1 and D <= &V2.
				if (sourceFilter != null && sourceFilter.BasedOn != null && sourceFilter.BasedOn.BasedOn == BasedOnType.Attribute
					&& (EntityKey)sourceFilter.BasedOn.ObjKey == (EntityKey)basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)sourceFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					result = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (targetFilter != null && targetFilter.BasedOn != null && targetFilter.BasedOn.BasedOn == BasedOnType.Attribute
					&& (EntityKey)targetFilter.BasedOn.ObjKey == (EntityKey)basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)targetFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					result = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					// A date filter with no matching neighbour compares for equality.
					result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			// All in-screen conditions reference this node's own FilterVariable.
			result = result.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			result = result.Replace("<attName>", att.Name);

			return result;
		}

		/// <summary>
		/// Gets the variable name to be used in the Load Event. Necessary because it depends on the type of filter (native or not).
		/// </summary>
		/// <returns>Variable name</returns>
		internal string GetVariableNameForLoadEvent()
		{
			// Uses the same variable choice as the condition builders, so the load event reads the
			// variable the generated condition refers to.
			if (((FiltersNode)this.Parent).VisualizationMode != VisualizationModeEnum.Native)
			{
				return (string)this.GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return (string)((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("SearchText");
			}
		}

		#endregion

		#region Protected interface

		/// <summary>
		/// Internal method called in case any additional validation should be done.
		/// </summary>
		/// <param name="output"></param>
		/// <returns>
		/// 	<c>true</c> in case the node data is valid; otherwise, <c>false</c>.
		/// </returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			Jalnora.Genexus.Common.eDBType attType;

			// Only StringSearch filters are checked. The BasedOn type must be VARCHAR, CHARACTER
			// or LONGVARCHAR; otherwise one error positioned at this node is added and validation
			// fails.
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				attType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;

				if (attType != eDBType.VARCHAR && attType != eDBType.CHARACTER && attType != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(String.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName),
								MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Native filters have no layout and throw. OnDemand and FixedPosition pick a field
		/// container table from the template layoutRoot, and any other mode throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (((FiltersNode)this.Parent).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot as XmlNode));
				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot as XmlNode));
				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode tableFilter;

			// ImportNode deep-copies the container into a new document, so the edits below leave
			// the template layout unchanged.
			tableFilter = (XmlNode)new XmlDocument().ImportNode(fieldContainerTable, true);
			this.UpdateFieldContent(tableFilter);
			// The copy is renamed with the FieldContainer control name, whose pattern
			// FilterContainer_{InternalName} comes from the ControlDef attribute.
			SDLayoutHelper.SetProperty(tableFilter, "controlName", this.GetControlNameFromId("FieldContainer"));

			return tableFilter.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo;

			// An optional ControlInfoNode child adds extra control properties; without one the
			// dictionary stays empty.
			controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			LabelPositionEnum labelPosition;
			XmlNode dataNode;
			XmlAttribute labelPositionAttribute;
			string variableNameRef;
			ClassType classVariableField;
			XmlAttribute classAttValueNode;
			Dictionary<string, object> controlInfoProperties;

			// The template must contain a data element bound literally to &FilterVariable; if it
			// does not, SDVariableNotFoundInLayout is thrown.
			dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (dataNode != null)
			{
				// Obtenemos la posición del label
				labelPositionAttribute = (XmlAttribute)dataNode.Attributes["labelPosition"];
				if (labelPositionAttribute != null)
				{
					// The label position is parsed case-insensitively, so text that names no
					// LabelPositionEnum member makes Enum.Parse throw; a missing attribute means
					// None.
					labelPosition = (LabelPositionEnum)Enum.Parse(
						typeof(LabelPositionEnum), labelPositionAttribute.Value, true);
				}
				else
				{
					labelPosition = LabelPositionEnum.None;
				}

				classAttValueNode = (XmlAttribute)dataNode.Attributes["class"];

				if (classAttValueNode != null)
				{
					// A class attribute on the template is resolved against the model; without
					// one, no class is passed on.
					classVariableField = new ClassType(this.FormDesignerPart.Model, classAttValueNode.Value);
				}
				else
				{
					classVariableField = null;
				}

				controlInfoProperties = new Dictionary<string, object>();
				this.AddControlInfoToProperties(controlInfoProperties);

				// OnDemand binds TempFilterVariable, which GetVariables declares only in that
				// mode; other modes bind FilterVariable.
				if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					variableNameRef = (string)this.GetVariableNameFromId("TempFilterVariable");
				}
				else
				{
					variableNameRef = (string)this.GetVariableNameFromId("FilterVariable");
				}

				// Replaces the whole content of the data element's parent with freshly generated
				// variable markup, with Description supplying both text arguments.
				dataNode.ParentNode.InnerXml =
					SDLayoutHelper.Variable(variableNameRef, labelPosition, this.Description, false, classVariableField, true, InvisibleModeEnum.CollapseSpace,
					true, this.Description, null, controlInfoProperties);
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
		}

		#region Variables Generator

		/// <summary>
		/// Runs as an iterator, so variables are created only as the caller enumerates.
		/// FilterVariable is always yielded, and TempFilterVariable only in OnDemand mode.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;

			// Variable asociada al filtro
			var = new Variable(varPart);
			// Any BasedOn kind other than Domain is treated as an attribute; the as-cast leaves
			// AttributeBasedOn null if the key resolves to something else.
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			yield return new FormVariable(var, "FilterVariable");

			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				// The temporary variable gets the same domain or attribute typing as
				// FilterVariable.
				var = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}

				yield return new FormVariable(var, "TempFilterVariable");
			}
		}

		#endregion

		/// <summary>
		/// Date and datetime filters prefer a date-specific top container and fall back to the
		/// generic one when the template lacks it; if both are missing the result is null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attributeType;
			string result;
			XmlNode node;

			attributeType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			if (attributeType == eDBType.DATE || attributeType == eDBType.DATETIME)
			{
				result = "TopFiltersDateFieldContainer";
			}
			else
			{
				result = "TopFiltersFieldContainer";
			}

			node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", result));

			if (node != null)
			{
				return node;
			}
			else
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			}
		}

		/// <summary>
		/// Date and datetime filters prefer the date-specific on-demand container and fall back to
		/// the generic one, returning null when neither exists.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attributeType;
			string containerName;
			XmlNode node;

			attributeType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			if (attributeType == eDBType.DATE || attributeType == eDBType.DATETIME)
			{
				containerName = "OnDemandFiltersDateFieldContainer";
			}
			else
			{
				containerName = "OnDemandFiltersFieldContainer";
			}

			node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName));

			if (node != null)
			{
				return node;
			}
			else
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
			}
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
