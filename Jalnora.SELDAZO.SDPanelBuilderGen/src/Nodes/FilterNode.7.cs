/*
 * Defines a filter node for a panel designer. It keeps the filter's settings, supplies default
 * values for its condition and searched attributes, validates them, declares the variables the
 * filter needs and produces its layout XML. Most outputs depend on the parent FiltersNode's
 * VisualizationMode. In Native mode, conditions use the root element's shared SearchText variable
 * and no layout is produced. In the on-screen modes, each filter uses its own FilterVariable, and
 * OnDemand also adds a TempFilterVariable that the layout field is bound to. Default conditions
 * are plain GeneXus condition strings built by filling the <attName> and <varName> placeholders.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDPanel;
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
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the ids TempFilterVariable, FilterVariable and FieldContainer, whose name templates
	/// are built from InternalName. Later code reads the real names back through
	/// GetVariableNameFromId and GetControlNameFromId.
	/// </summary>
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Designer, "Temp_{InternalName}", true)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Designer, "{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("FieldContainer", ControlType_Enum.TableLayout, ControlVisibilityType_Enum.Designer, "FilterContainer_{InternalName}", false)]
	public class FilterNode :
		BaseDesignerNode, 
		INodeGetDefaultValue,
		INodeIsVisibleProperty,
		IVariablesGenerator,
		INoSkip,
		ISDLayoutGenerator
	{
		/// <summary>
		/// The caption is the internal name itself, so validation messages identify the filter by
		/// that name.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[NodePropertyDefinition()]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// BasedOn supplies the filter's data type: an attribute or a domain for the generated
		/// variables, and the type checked by validation and by container selection.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// FilterType picks which default Condition GetDefaultValue builds: a per-attribute one for
		/// Standard, or an OR of several attributes for StringSearch.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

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

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Hides ConditionAttributes unless the filter is a StringSearch; every other property
		/// stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch);
		}

		/// <summary>
		/// Returns true only when a default was produced. Unknown property names and unhandled
		/// filter types leave value null and return false. A Standard filter without a usable
		/// attribute still returns true, because it yields a ConditionType holding a null
		/// condition.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Condition":
					FilterTypeEnum filterType = FilterType;
					switch (filterType)
					{
						case FilterTypeEnum.Standard:
							value = GetStandardConditionDefaultValue(properties);
							break;
						case FilterTypeEnum.StringSearch:
							value = GetStringSearchConditionDefaultValue();
							break;
					}

					break;
				case "ConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					break;
			}

			return (value != null);
		}

		/// <summary>
		/// Collects candidate attributes for a string search. The BasedOn attribute is added first,
		/// with no type check. Next come string-typed grid attributes, then string attributes
		/// behind grid variables loaded from attributes. Grid entries are added only when the grid
		/// has a base table or is loaded in an event.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList referenceList = new AttributeReferenceList();

			//Attributes/GridAttributes
			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute att = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				referenceList.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			if (Parent as FiltersNode != null)
			{
				BaseGridNode baseGridNode = ((FiltersNode)Parent).Parent as BaseGridNode;

				if (baseGridNode != null && (baseGridNode.GridType == GridType_Enum.WithBaseTable || baseGridNode.GridType == GridType_Enum.FromScratchLoadedInEvent))
				{
					foreach (IGridAttributeNode gridAtt in baseGridNode.GridAttributes)
					{
						Attribute gridAttribute = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

						// Skips an attribute whose EntityKey is already in the list, so the
						// BasedOn attribute is not added twice.
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type) && referenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							referenceList.ReferencedAttributes.Add(gridAtt.Attribute);
					}

					// Keeps only grid variables that are based on an attribute and loaded from it,
					// since only those map to a searchable attribute.
					IEnumerable<IGridVariableNode> gridVariables = baseGridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);

					using (IEnumerator<IGridVariableNode> varsEnum = gridVariables.GetEnumerator())
					{
						while (varsEnum.MoveNext())
						{
							IGridVariableNode var = varsEnum.Current;
							Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;

							// Here the variable's ObjKey is compared with the EntityKey values
							// already collected, which avoids duplicates across grid attributes
							// and grid variables.
							if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && referenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
								referenceList.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return referenceList;
		}

		/// <summary>
		/// Builds one like clause per attribute, joins them with " or " and guards the whole
		/// expression with an emptiness check. Example: CustName (string) and CustId (numeric) with
		/// variable Search give CustName like "%" + &amp;Search + "%" or CustId.ToString() like "%"
		/// + &amp;Search + "%" when not &amp;Search.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			// With no attributes there is nothing to search, so null is returned and
			// GetDefaultValue reports no default.
			if (ConditionAttributes.ReferencedAttributes.Count <= 0)
				return null;

			KBModel model = FormDesignerPart.Model as KBModel;
			// Native mode searches through the root's shared SearchText variable, while the
			// on-screen modes use this filter's own variable.
			string searchText = ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native) ? (string)GetVariableNameFromId("FilterVariable") : (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			List<string> conditionConcatenations = new List<string>();

			foreach (KBObjectReference refAtt in ConditionAttributes.ReferencedAttributes)
			{
				Attribute att = refAtt.GetKBObject(model) as Attribute;

				//Add different condition for string type attributes
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					conditionConcatenations.Add(string.Concat(att.Name, " like \"%\" + &", searchText, " + \"%\""));
				else
					conditionConcatenations.Add(string.Concat(att.Name, ".ToString() like \"%\" + &", searchText, " + \"%\""));
			}

			return string.Concat(string.Join(" or ", conditionConcatenations), " when not &", searchText, ".IsEmpty()");
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the property bag being resolved rather than from the
		/// node. A missing BasedOn, a domain basis or an empty InternalName gives a ConditionType
		/// with no condition text.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object value;
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = new ConditionType(FormDesignerPart.KBObject, null);
			}
			else
			{
				Attribute att = KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey) as Attribute;

				string condition;

				if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
					condition = GetConditionForInScreenFilter(basedOnRef, att);
				else
					condition = GetConditionForNativeFilter(att);

				value = new ConditionType(FormDesignerPart.KBObject, condition);
			}

			return value;
		}

		/// <summary>
		/// For string attributes the like pattern comes from the designer settings' StringSearch
		/// template. Other types are converted with ToString() and matched with like. Both forms
		/// get the same emptiness guard and point at the root SearchText variable.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string condition;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			else
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

			//Replaces variable template tags
			condition = condition.Replace("<attName>", att.Name);
			condition = condition.Replace("<varName>", (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));

			return condition;
		}

		/// <summary>
		/// In the on-screen modes a string uses the settings template, and other types use
		/// equality. A date or datetime gets a range when it sits next to a filter on the same
		/// attribute.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string condition = null;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Only the immediately adjacent sibling filters are examined.
				FilterNode previousFilter = (this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode);
				FilterNode nextFilter = (this.SelectSingleElement("following-sibling::*[1]") as FilterNode);

				// A neighbour counts only if it is based on the same attribute and its Condition
				// is still the default. Example: consecutive filters From and To, both on
				// OrderDate, give From the condition OrderDate >= &From and To the condition
				// OrderDate <= &To. A middle filter among three matches its previous sibling first
				// and gets <=.
				if (previousFilter != null && previousFilter.BasedOn != null && previousFilter.BasedOn.BasedOn == BasedOnType.Attribute && previousFilter.BasedOn.ObjKey == basedOnRef.ObjKey && ((PropertyManager.PropertySpecDescriptor)previousFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute && nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey && ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				else
					condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			if (condition != null)
			{
				condition = condition.Replace("<attName>", att.Name);
				condition = condition.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
			}

			return condition;
		}
		
		/// <summary>
		/// Chooses the variable with the same mode rule as the default conditions, so load event
		/// code refers to the same variable.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)GetVariableNameFromId("FilterVariable");
			else
				return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}

		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR, otherwise an error positioned on this node is added and false is returned.
		/// Standard filters always pass.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType type = (BasedOn.GetTypedObject(FormDesignerPart.Model) as ITypedObject).Type;

				if (type != eDBType.CHARACTER && type != eDBType.LONGVARCHAR && type != eDBType.VARCHAR)
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Native mode is rendered by the platform, so requesting a layout for it throws. OnDemand
		/// and FixedPosition each pick their own container template, and any other mode throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			VisualizationModeEnum visualization = (this.Parent as FiltersNode).VisualizationMode;

			string layout = null;

			if (visualization == VisualizationModeEnum.Native)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
			else if (visualization == VisualizationModeEnum.OnDemand)
				layout = GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
			else if (visualization == VisualizationModeEnum.FixedPosition)
				layout = GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
			else
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);

			return layout;
		}

		/// <summary>
		/// ImportNode deep-copies the template into a new document, so the layout root passed to
		/// GetLayout is not changed. The copy gets this filter's content and control name and is
		/// returned as XML text.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			//Get import node and set dynamic properties
			XmlNode resultNode = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(resultNode);
			SDLayoutHelper.SetProperty(resultNode, "controlName", GetControlNameFromId("FieldContainer"));

			return resultNode.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; without one, no extra control properties are
			// passed.
			ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();

			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}
		
		/// <summary>
		/// The template marks the field slot with a data element bound to &amp;FilterVariable, and
		/// a template without it throws. labelPosition is parsed case-insensitively and defaults to
		/// PlatformDefault when absent. An unrecognized value makes Enum.Parse throw.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			
			LabelPositionEnum labelPosition = LabelPositionEnum.PlatformDefault;
			XmlAttribute labelPositionAttribute = dataNode.Attributes["labelPosition"];
			if (labelPositionAttribute != null)
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttribute.Value, true);

			XmlAttribute classAttribute = dataNode.Attributes["class"];
			ClassType fieldClassType = null;

			if (classAttribute != null)
				fieldClassType = new ClassType(this.FormDesignerPart.Model as KBModel, classAttribute.Value as string);

			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			string caption = null;

			// OnDemand filters bind the field to the temporary variable, so edits are held
			// separately from the variable the condition uses.
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				caption = (string)GetVariableNameFromId("TempFilterVariable");
			else
				caption = (string)GetVariableNameFromId("FilterVariable");

			string fieldContent = SDLayoutHelper.Variable(caption, labelPosition, Description, false, fieldClassType, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);


			// Replaces everything inside the data element's parent, which removes the placeholder
			// element and any siblings it had.
			dataNode.ParentNode.InnerXml = fieldContent;
		}

		/// <summary>
		/// A lazy iterator that always yields FilterVariable, then TempFilterVariable only in
		/// OnDemand mode. Each variable is based on the BasedOn domain, or on the BasedOn attribute
		/// for any other basis.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);

			if (BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;

			Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable genVar = new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "FilterVariable");
			yield return genVar;

			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Jalnora.Genexus.Common.Variable tempVariable = new Jalnora.Genexus.Common.Variable(varPart);

				if (BasedOn.BasedOn == BasedOnType.Domain)
					tempVariable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				else
					tempVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;

				Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable tempGenVar = new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(tempVariable, "TempFilterVariable");
				yield return tempGenVar;
			}
		}

		/// <summary>
		/// Date and datetime filters prefer the TopFiltersDateFieldContainer table and fall back to
		/// the generic one. If neither exists the result is null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = (BasedOn.GetTypedObject(FormDesignerPart.Model) as ITypedObject).Type;
			string containerName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";

			XmlNode container = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName));
			if (container != null)
				return container;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Works like the fixed-position lookup, but uses the on-demand date container and the
		/// generic on-demand container.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = (BasedOn.GetTypedObject(FormDesignerPart.Model) as ITypedObject).Type;
			string containerName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";

			XmlNode container = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName));
			if (container != null)
				return container;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
