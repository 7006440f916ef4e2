/*
 * Represents one filter of a panel's filter list. It holds the filter's properties, validates
 * them, and builds the default text of its Condition property. The condition compares against one
 * of two variables, chosen by the parent FiltersNode's visualization mode: Native filters use the
 * root element's SearchText variable, and on-screen filters use this node's own FilterVariable.
 * Layout generation copies a field-container table chosen by data type and swaps its
 * &FilterVariable cell for a variable control. GetVariables declares the variables that the layout
 * binds. Several methods cast Parent to FiltersNode without a check, so the node must sit under
 * one.
 */
using System.Collections.Generic;
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using System.Linq;
using System.Xml;
using Artech.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The VariableDef and ControlDef attributes declare the ids FilterVariable, TempFilterVariable
    /// and FieldContainer that GetVariableNameFromId and GetControlNameFromId look up below; each
    /// name pattern embeds InternalName.
    /// </summary>
    [NodeDefinition("Filter", false, @"LanviRa.Resources.Icons, Variable", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
		[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.VisibilityPrivate, "Temp_{InternalName}", true)]
		[ControlDef("FieldContainer", ControlType_Enum.Table, 
			ControlVisibilityType_Enum.VisibilityPublic, "FilterContainer_{InternalName}", false)]
		[VariableDef("FilterVariable", VariableVisibilityType_Enum.VisibilityPrivate, "{InternalName}", true)]

	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, Helpers.INoSkip, ISDLayoutGenerator
	{
		#region General properties

		/// <summary>
		/// Matches CaptionProperties above, so the caption always equals InternalName.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// The resolver string lists the properties the default condition draws on; GetDefaultValue
		/// computes it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[NodePropertyDefinition(NotNull = false)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// Shown only for StringSearch filters; see IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// A string search filter must be based on a string type.
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				// The type comes from whatever BasedOn points to, whether an attribute or a
				// domain.
				var basedOnType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				// Only CHARACTER, VARCHAR and LONGVARCHAR pass; any other type, such as a date,
				// adds one error and fails validation.
				if ((basedOnType != Jalnora.Genexus.Common.eDBType.CHARACTER) && (basedOnType != Jalnora.Genexus.Common.eDBType.LONGVARCHAR) && (basedOnType != Jalnora.Genexus.Common.eDBType.VARCHAR))
				{

					output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName),
										MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every other property is always visible; ConditionAttributes is visible only when
			// FilterType is StringSearch.
			return propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch;
		}



		/// <summary>
		/// Reports true only when a value was produced. A StringSearch filter with no condition
		/// attributes yields null and returns false, and so does any property name other than the
		/// two handled here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Condition")
			{
				switch(FilterType)
				{
					case FilterTypeEnum.Standard:
						value = GetStandardConditionDefaultValue(properties);
						break;
					case FilterTypeEnum.StringSearch:
						value = GetStringSearchConditionDefaultValue();
						break;
				}
			}
			else if (propertyName == "ConditionAttributes")
				value = GetConditionAttributesDefaultValue();
			return value != null;
		}

		/// <summary>
		/// Starts with the BasedOn attribute. If the filter sits under a grid with a base table, it
		/// then adds the grid's string-typed attributes and its string-typed variables that load
		/// from an attribute. For example, BasedOn Name plus grid attributes Name, Id (numeric) and
		/// City gives [Name, City].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			KBModel model = this.FormDesignerPart.Model;
			AttributeReferenceList attRefList = new AttributeReferenceList();
			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				attRefList.ReferencedAttributes.Add(new KBObjectReference(KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute));
			}
			var filtersNode = this.Parent as FiltersNode;
			if (filtersNode != null && filtersNode.Parent is BaseGridNode)
			{
				var parentGrid = filtersNode.Parent as BaseGridNode;
				if (parentGrid.GridType == GridType_Enum.WithBaseTable)
				{
					foreach (IGridAttributeNode gridAtt in parentGrid.GridAttributes)
					{
						var gridAttRef = gridAtt.Attribute as KBObjectReference;
						var att = gridAttRef.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
							continue;
						// The entity-key comparison keeps the BasedOn attribute, which was added
						// first, from appearing twice.
						if (attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAttRef.EntityKey))
							attRefList.ReferencedAttributes.Add(gridAttRef);
					}

					// Only variables based on an attribute and loaded from it count, since the
					// condition is written over attributes.
					var attributesForCondition = from v in parentGrid.GridVariables where ( v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute ) select v;
					foreach (IGridVariableNode v in attributesForCondition)
					{
						var att = v.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
							continue;
						if (attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
							attRefList.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}
			return attRefList;
		}

	/// <summary>
	/// Joins one like clause per condition attribute with "or" and guards the whole expression with
	/// the variable's emptiness. For attributes Name and City and variable F, the result is: Name
	/// like "%" + &amp;F + "%" or City like "%" + &amp;F + "%" when not &amp;F.IsEmpty().
	/// </summary>
	private string GetStringSearchConditionDefaultValue()
			{
				if (ConditionAttributes.ReferencedAttributes.Count > 0)
				{
					KBModel model = this.FormDesignerPart.Model as KBModel;
					// Uses the same variable choice as GetVariableNameForLoadEvent.
					var varName = ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native) ? (string) GetVariableNameFromId("FilterVariable") : (string) this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
					var res = new List<string>();
					foreach (var item in ConditionAttributes.ReferencedAttributes)
					{
						var att = (Jalnora.Genexus.Common.Objects.Attribute)item.GetKBObject(model);

						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						{
							res.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
						}
						else
						{
							// Non-string attributes are converted with ToString so that like can
							// apply to them.
							res.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
						}
					}

					return string.Join(" or ", res) + " when not &" + varName + ".IsEmpty()";
				}
				else
					return null;
			}

		/// <summary>
		/// Reads BasedOn and InternalName from the given property bag rather than from this node's
		/// getters.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
			{
				ConditionType condition = default(ConditionType);
				BasedOnReference basedOn = default(BasedOnReference);
				Jalnora.Genexus.Common.Objects.Attribute att = default(Jalnora.Genexus.Common.Objects.Attribute);
				string op = default(string);

				basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if ((basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
					|| string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					// Even without a usable attribute this returns a non-null ConditionType with
					// null text, so GetDefaultValue still reports true.
					return new ConditionType(this.FormDesignerPart.KBObject, op);
				}
				att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);

				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)	//Native filter: the condition uses the search text
					op = GetConditionForNativeFilter(att);
				else                                                              //Filter shown on screen
					op = GetConditionForInScreenFilter(basedOn, att);

				condition = new ConditionType(this.FormDesignerPart.KBObject, op);
				return condition;
			}


		// User can always modify condition
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
			{
				string op = default(string);

				// String attributes use the StringSearch template from the panel settings. Other
				// types use a fixed ToString like test; for attribute Age and search variable S it
				// gives: Age.ToString() like "%"+&S+"%" when not &S.IsEmpty().
				op = Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) ? ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()"
					: "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

		// Both placeholders are replaced in whichever text was chosen, so the settings template
		// may use them too.
		op = op.Replace("<varName>",
				(string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			op = op.Replace("<attName>", att.Name);
				return op;
			}

		// User can always modify condition
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
			{
				string op = default(string);

				// In-screen string filters share the settings template with native ones, but the
				// placeholder is filled with this node's FilterVariable.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					op = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
				else if (att.Type == Jalnora.Genexus.Common.eDBType.DATE || att.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
				{
					// Two adjacent filters on the same date attribute form a range. Each pairs
					// only with a neighbour whose Condition is still the default. For siblings
					// From and To on OrderDate, To sees From before it and gets <=, and From sees
					// To after it and gets >=. The preceding sibling is checked first, so the
					// middle filter of three gets <=.
					FilterNode previousFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
					FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

					if (previousFilter != null && previousFilter.BasedOn != null && previousFilter.BasedOn.BasedOn == BasedOnType.Attribute
						&& previousFilter.BasedOn.ObjKey == basedOnRef.ObjKey
						&& ((PropertyManager.PropertySpecDescriptor)((PropertiesObject)previousFilter.Attributes).GetPropertyDescriptor("Condition")).IsDefaultValue) //The filter is DateTo and the preceding filter is DateFrom.
						op = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
					else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute
						&& nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
						&& ((PropertyManager.PropertySpecDescriptor)((PropertiesObject)nextFilter.Attributes).GetPropertyDescriptor("Condition")).IsDefaultValue) //If the filter is DateFrom, then the next filter is DateTo
						op = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
					else //The next or previous filter is not the same date filter.
						op = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
				else
					op = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				// Filters shown on screen compare against their own variable, not SearchText.
				op = op.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
				op = op.Replace("<attName>", att.Name);
				return op;
			}

		/// <summary>
		/// Gives the same variable the default conditions use: SearchText for Native mode,
		/// otherwise FilterVariable.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			string varName;
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				varName = (string)this.GetVariableNameFromId("FilterVariable");
			else
				varName = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			return varName;
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Native filters have no control of their own on screen, so layout generation throws for
		/// them. OnDemand and FixedPosition differ only in the template table they search for.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filters = Parent as FiltersNode;
			switch (filters.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					XmlNode fieldContainerTable = GetOnDemandFieldContainerTableLayoutControlName(layoutRoot);
					return GetLayoutForOnScreenFilter(fieldContainerTable);
				case VisualizationModeEnum.FixedPosition:
					XmlNode fieldContainerTable2 = GetTopFieldContainerTableLayoutControlName(layoutRoot);
					return GetLayoutForOnScreenFilter(fieldContainerTable2);
				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// ImportNode with deep set to true copies the subtree into a new document, so the
			// template in layoutRoot stays untouched for the next filter.
			XmlNode contNode = default(XmlNode);

			// Copy of the container table
			contNode = new XmlDocument().ImportNode(fieldContainerTable, true);

			// Content
			UpdateFieldContent(contNode);

			// Container
			SDLayoutHelper.SetProperty(contNode, "controlName", this.GetControlNameFromId("FieldContainer"));

			// Return table node with content and container
			return contNode.OuterXml;
		}

		/// <summary>
		/// The ControlInfoNode child is optional; without one, props stays empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode info = (ControlInfoNode)this.GetChildByType<ControlInfoNode>();
			if (info != null)
			{
				info.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode cellNode = default(XmlNode);
			XmlAttribute classAtt = default(XmlAttribute);
			LabelPositionEnum labelPositionVal = default(LabelPositionEnum);
			XmlAttribute labelPositionAtt = default(XmlAttribute);
			ClassType globalClass = default(ClassType);
			string newNode = default(string);
			Dictionary<string, object> props = default(Dictionary<string, object>);
			string varName = default(string);


			// The template marks the slot with a data element bound to &FilterVariable. A template
			// without one makes this method throw.
			cellNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (cellNode != null)
			{
				labelPositionVal = LabelPositionEnum.PlatformDefault;
				labelPositionAtt = cellNode.Attributes["labelPosition"];
				if (labelPositionAtt != null)
				{
					// Parsing ignores case; a value that is not a LabelPositionEnum name makes
					// Enum.Parse throw.
					labelPositionVal = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAtt.Value, true);
				}

				globalClass = null;
				classAtt = cellNode.Attributes["class"];
				if (classAtt != null)
				{
					globalClass = new ClassType(this.FormDesignerPart.Model, classAtt.Value);
				}
				props = new Dictionary<string, object>();
				AddControlInfoToProperties(props);

				// OnDemand filters bind the control to the temp variable, matching the extra
				// variable GetVariables declares for that mode.
				if(this.Parent is FiltersNode && ((FiltersNode)(this.Parent)).VisualizationMode == VisualizationModeEnum.OnDemand)
					varName = (string)this.GetVariableNameFromId("TempFilterVariable");
				else
					varName = (string)this.GetVariableNameFromId("FilterVariable");

				// Description serves both as the control's label and as a second text argument.
				newNode = SDLayoutHelper.Variable(varName, labelPositionVal, Description, false, globalClass, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			// Replaces the whole content of the cell's parent, not just the data element, with the
			// generated control XML.
			cellNode.ParentNode.InnerXml = newNode;
		}
		#endregion

		#region IVariablesGenerator members

		/// <summary>
		/// An iterator, so nothing is created until enumeration. Any BasedOn that is not a domain
		/// is treated as an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return (new FormVariable(var, "FilterVariable"));

			// Only OnDemand mode needs the second variable of the same type; UpdateFieldContent
			// binds it.
			if((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempVar = new Variable(varPart);
				if (BasedOn.BasedOn == BasedOnType.Domain)
					tempVar.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				else
					tempVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return (new FormVariable(tempVar, "TempFilterVariable"));
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Date and datetime filters look for the date-specific table first. All other types, or a
		/// missing date table, fall back to TopFiltersFieldContainer; if neither exists, the result
		/// is null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			Jalnora.Genexus.Common.eDBType attType = BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			XmlNode node = null;
			string tableName = (attType == Jalnora.Genexus.Common.eDBType.DATE || attType == Jalnora.Genexus.Common.eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
			node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", tableName));
			return node ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same lookup as the method above, but among the OnDemand container tables.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			Jalnora.Genexus.Common.eDBType attType = BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			XmlNode node = null;
			string tableName = (attType == Jalnora.Genexus.Common.eDBType.DATE || attType == Jalnora.Genexus.Common.eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
			node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", tableName));
			return node ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		#endregion 

		/// <summary>
		/// A constant that does not depend on the node's state.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
