/*
 * Represents a structured-data field as a designer node on a web panel, and keeps most of its
 * settings in step with the underlying structure item (StructureItemSafe). Visibility, read-only
 * state, allowed values and primary-key status are read from that item when one is present, and
 * written back to it; otherwise they fall back to local fields or defaults. Control values are
 * filled in from templates, with explicit control definitions rebuilt on each request, so the
 * required marker follows the current required state. GetVariables lazily yields up to four helper
 * variables, whose type, length and decimals are copied from the structure item, under the logical
 * names declared in the VariableDef attributes.
 */
#pragma warning disable CS0108

using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Helper;
using Artech.Material.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridUtilities;
using Jalnora.SELDAZO.Common.WebPanel.Themes;
using Jalnora.SELDAZO.Common.WebPanel.Themes.GridData;
using Jalnora.SELDAZO.Common.WebPanel.Themes.ControlData;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Common.Framework.Properties;
using Jalnora.SELDAZO.Common.WebPanel.Themes.VariableData;
using Artech.Common.Helpers.UI;
using System.Reflection;
using Jalnora.SELDAZO.WebPanelBuilderGen.Variables;
using Artech.Genexus.Common.Entities;
using Genexus.Common.Platforms.Interfaces;
using LanviRa.Resources;
using Artech.Common.Helpers.Serializers;
using System.Windows.Forms;
using Artech.Genexus.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.WebPanel.Themes.RowData;
using Artech.GXplorer.Common.Themes;
using Artech.GXplorer.Common.Themes.IconData;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable definitions give a logical name and a name template with an
	// {InternalName} placeholder; GetVariables and the control-value overrides refer to these
	// logical names.
	[ControlDef("TableContainer", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference, "{InternalName}_var_RightText", true)]

	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AddReference, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.AddReference, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AddReference, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AddReference, "IsVisibleSDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// This is an iterator, so nothing is created until enumeration, and each enumeration
		// builds new Variable instances; results come in a fixed order: visibility, grid key, row
		// selection, selection summary.
		IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> IVariablesGenerator.GetVariables(IEnumerable<Parts> varParts)
		{
			// NeedsIsVisibleVariable is true whenever Visible is false, so combined with Visible
			// this branch yields only when the node is visible and SelectedKey is set; e.g.
			// Visible=true, SelectedKey=false yields nothing here.
			if (Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisibleVar = new Variable(varParts);
				isVisibleVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVar, "IsVisibleSDTVariable");
			}

			if (SelectedKey && this.NeedShowGridKey)
			{
				Variable gridKeyVar = new Variable(varParts);
				DefineVariableBasedOnSDTITem(gridKeyVar);
				yield return new FormVariable(gridKeyVar, "GridKeySDT");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVar = new Variable(varParts);
				DefineVariableBasedOnSDTITem(rowSelectionVar);
				yield return new FormVariable(rowSelectionVar, "RowSelectionVariable");
			}

			// The summary variable is produced only when the node sits under a grid node whose
			// summary lists this item; with no grid parent it is skipped.
			BaseGridNode parent = GetParent<BaseGridNode>();
			if (parent != null && parent.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVar = new Variable(varParts);
				DefineVariableBasedOnSDTITem(selectionSummaryVar);
				yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
			}
		}

		// True for hidden nodes or selected-key nodes; e.g. Visible=true and SelectedKey=false
		// gives false.
		public bool NeedsIsVisibleVariable()
		{
			return Visible == false || SelectedKey;
		}

		public SDTVariableNode() : base()
		{
		}
		IList<ControlDefAttribute> m_explicitControlDefAttributes;
		IList<ControlDefAttribute> m_listOfControls;

		#region Variables
		[Browsable(false)]
		public string Variable
		{
			get
			{
				// Reads and writes go through the shared Variables map under a fixed key, so this
				// property and AccessibilityAssociatedControl read the same entry.
				return ((INodeVariablesProperty)this).Variables[GenexusMetadata.NODE_SDTVariable];
			}
			set
			{
				((INodeVariablesProperty)this).Variables[GenexusMetadata.NODE_SDTVariable] = value;
			}
		}

		[Browsable(false)]
		public string S
		{
			get
			{
				return ((INodeVariablesProperty)this).Variables[GenexusMetadata.PROPERTY_S];
			}
			set
			{
				((INodeVariablesProperty)this).Variables[GenexusMetadata.PROPERTY_S] = value;
			}
		}

		[Browsable(false)]
		public string GridKeyVariable
		{
			get
			{
				return ((INodeVariablesProperty)this).Variables[GenexusMetadata.NODE_GRID_KEY];
			}
			set
			{
				((INodeVariablesProperty)this).Variables[GenexusMetadata.NODE_GRID_KEY] = value;
			}
		}
		#endregion


		[PropertyMapping(GenexusMetadata.PROPERTY_VALUES)]
		public string[] Values
		{
			get
			{
				// With no structure item the getter returns null, and the setter below ignores the
				// value.
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
				{
					string[] values = StructureItemSafe.GetProperty(GenexusMetadata.PROPERTY_VALUES) as string[];
					// Boolean items are normalised to a two-entry list; this getter writes the
					// normalised list back to the structure item, so reading it can change stored
					// data.
					if (StructureItemSafe.DataType == eDBType.BOOLEAN)
					{
						if (values == null || values.Length == 0)
						{
							// An empty or missing list becomes the default pair, which is saved
							// before it is returned.
							string[] val = new string[] { "Yes", "No" };
							StructureItemSafe.SetProperty(GenexusMetadata.PROPERTY_VALUES, val);
							return val;
						}
						else if (values.Length == 1)
						{
							string val = values[0];
							// The single value is trimmed and compared case-insensitively with
							// "yes"; e.g. "Yes " matches and is paired with the NoEntry resource
							// string, while any other value is paired with EqualHint.
							string val2 = string.Equals(val.ToLowerInvariant().Trim(), "yes", StringComparison.OrdinalIgnoreCase) ? Jalnora.Common.Framework.Properties.Resources.NoEntry : Jalnora.Common.Framework.Properties.Resources.EqualHint;
							string[] newValues = new string[] { val, val2 };
							StructureItemSafe.SetProperty(GenexusMetadata.PROPERTY_VALUES, newValues);
							return newValues;
						}
						else
						{
							return values;
						}
					}
					else
					{
						return values;
					}
				}
				return null;
			}
			set
			{
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
				{
					StructureItemSafe.SetProperty(GenexusMetadata.PROPERTY_VALUES, value);
				}
			}
		}

		#region Helpers
		/// <summary>
		/// Creates a variable of the given type that represents the structure item
		/// </summary>
		public Variable ToVariable()
		{
			// Uses StructureItem directly rather than StructureItemSafe; returns null when there
			// is no item, so callers must handle null.
			StructureItem item = StructureItem;
			if (item == null || item == StructureItem.Nil)
				return null;

			List<Parts> parts = new List<Parts>();
			// The working entity is added as the variable's part only when one is set; otherwise
			// the variable is built with an empty parts list.
			if (Jalnora.Genexus.Common.Services.Connector.Instance.WorkingEntity != null)
				parts.Add((Parts)(Jalnora.Genexus.Common.Services.Connector.Instance.WorkingEntity));

			Variable var = new Variable(parts);
			var.Name = Variable;
			var.Type = item.DataType;
			// Structure items get a fixed length of 4000 instead of their own length; plain items
			// keep their length.
			var.Length = item.IsStructure ? 4000 : item.Length;
			var.Decimals = item.Decimals;

			return var;
		}
		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Indicates if that node must be visible when running the Webpanel
		/// that contains the node
		/// </summary>
		[LayoutItem("Is visible?", 15)]
		[NotifyParentProperty(true)]
		[PropertyMapping(GenexusMetadata.PROPERTY_VISIBLE)]
		public bool IsVisible
		{
			get
			{
				// The structure item's visibility wins; with no item the node reports visible, and
				// the setter then changes nothing.
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
					return StructureItemSafe.Visibility;

				return true;
			}
			set
			{
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
				{
					StructureItemSafe.Visibility = value;
				}
			}
		}
		#endregion

		#region Remove Stuff

		#region Methods - protected
		/// <summary>
		/// Destroys the nodes inside the branch where this node resides
		/// by removing them from the collection
		/// </summary>
		/// <param name="objectCollection">The nodes collection</param>
		/// <param name="targetObjectKey">The key for this node</param>
		protected override void RemoveFromObjectCollection(IKBObjectCollection objectCollection, string targetObjectKey)
		{
			string key = targetObjectKey;
			// Absent keys return early, so the base removal and reference cleanup run only for
			// objects in the collection.
			if (!objectCollection.Contains(key))
				return;

			base.RemoveFromObjectCollection(objectCollection, targetObjectKey);
			// The object is fetched by the same key after the base call; designer nodes drop their
			// reference to this node first, then UI blocks delete themselves and anything else is
			// removed from the collection.
			IKBObject obj = objectCollection[targetObjectKey];
			if (obj is IDesignerNode)
				((IDesignerNode)obj).RemoveReference(this);

			if (obj is Jalnora.Architecture.UI.Framework.Services.IUIBlock)
				((Jalnora.Architecture.UI.Framework.Services.IUIBlock)obj).Delete(ObjectDesigner.WebPanel.IsUpdatingControls);
			else
				objectCollection.Remove(obj);
		}
		#endregion
		#endregion

		[Category("Layout", Order = 12)]
		[LayoutItem("Label Position", 12)]
		[PropertyMapping(GenexusMetadata.PROPERTY_LABEL_POSITION)]
		public LabelPositionProperty LabelPosition
		{
			get { return this.GetAppPropertyAsEnum<LabelPositionProperty>(GenexusMetadata.PROPERTY_LABEL_POSITION); }
			set { this.SetAppPropertyAsEnum(GenexusMetadata.PROPERTY_LABEL_POSITION, value); }
		}

		[Category("Layout", Order = 13)]
		[LayoutItem("Display Label As", 12)]
		[PropertyMapping(GenexusMetadata.PROPERTY_LABEL_RENDERING)]
		public LabelRender LabelRendering
		{
			get { return this.GetAppPropertyAsEnum<LabelRender>(GenexusMetadata.PROPERTY_LABEL_RENDERING); }
			set { this.SetAppPropertyAsEnum(GenexusMetadata.PROPERTY_LABEL_RENDERING, value); }
		}

		private bool _canShowGridKey;
		[Browsable(false)]
		public bool CanShowGridKey
		{
			get
			{
				// A structure item's primary-key flag overrides the stored value, so the setter
				// takes effect only when no item is present.
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
					return StructureItemSafe.IsPrimaryKey;

				return _canShowGridKey;
			}
			set
			{
				_canShowGridKey = value;
			}
		}

		[Browsable(false)]
		public override bool NetFilter
		{
			get
			{
				// A false base value passes through unchanged.
				bool netFilter = base.NetFilter;
				if (!netFilter)
					return netFilter;
				else
				{
					// A true base value is kept only for a non-key structure item; key items, or
					// no item, give false.
					if (StructureItem != null && StructureItem != StructureItem.Nil && !StructureItem.IsPrimaryKey)
						return netFilter;
					else
						return false;
				}
			}
			set
			{
				base.NetFilter = value;
			}
		}

		bool? _isReadOnly = null;
		[LayoutItem(GenexusMetadata.CATEGORY_DATA_SESSION, 14)]
		[DisplayName("Is Read Only?")]
		[PropertyMapping(GenexusMetadata.PROPERTY_READONLY)]
		public bool IsReadOnly
		{
			get
			{
				// Precedence: structure item, then the last value set locally, then false.
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
					return StructureItemSafe.IsReadOnly;
				else if (_isReadOnly.HasValue)
					return _isReadOnly.Value;

				return false;
			}
			set
			{
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
					StructureItemSafe.IsReadOnly = value;
				// The value is cached locally even when it is also written to the item, so it
				// survives if the item later becomes unavailable.
				_isReadOnly = value;
			}
		}

		#region IVariablesGenerator Members 

		public override IEnumerable<ControlDefAttribute> GetExplicitControlDefAttributes()
		{
			{
				// The list is rebuilt on every call, so the required marker reflects the current
				// state; GetControlValue calls this each time it resolves a control.
				if (StructureItemSafe != StructureItem.Nil)
					m_explicitControlDefAttributes = SDTBaseFieldHelper.GetControlDefAttributesMapping(StructureItemSafe);
				else
					m_explicitControlDefAttributes = new List<ControlDefAttribute>();

				// The required marker is added when Required is set, or when no explicit required
				// flag exists and the item is mandatory, or when m_showAlwaysRequired is set.
				if (Required || (!HasRequired && ((StructureItemSafe != null && StructureItemSafe.IsMandatorySet && StructureItemSafe.IsMandatory == true)) || m_showAlwaysRequired))
				{
					m_explicitControlDefAttributes.Add(new ControlDefAttribute("TextBlock_var_Required_{InternalName}", ControlType_Enum.HTML, ControlVisibilityType_Enum.AddReference));
				}
			}


			return m_explicitControlDefAttributes;
		}

		Dictionary<string, Control> m_cacheControls = new Dictionary<string, Control>();

		public string AccessibilityAssociatedControl
		{
			get
			{
				return ((INodeVariablesProperty)this).Variables[GenexusMetadata.NODE_SDTVariable];
			}
		}

		#endregion

		#region "Methods - overridden"
		#region "SetControlValue"
		protected override void SetControlValue(Control control, string controlName)
		{
			// Base values are applied first, and the cases below adjust particular controls
			// afterwards.
			base.SetControlValue(control, controlName);
			switch (controlName)
			{
				case "TextBlock_var_Required_{INTERNALNAME}":
					{
						((ControlWebText)control)[ControlData.PROPERTY_TEXT] = GetControlValue(ControlVisibilityType_Enum.AddReference, INTERNALNAME_NODEVAR);
					}
					break;
				case "{INTERNALNAME}_var_ContextHelpImage":
					{
						IExpressionValidation scriptExpression = GetSdtExpressionValidationProperties();
						// The help image is made visible only when a validation expression is
						// active and has a non-empty message; otherwise it keeps the visibility
						// the base set.
						if (scriptExpression != null && scriptExpression.Active && !string.IsNullOrEmpty(scriptExpression.Message)) { control.SetPropertyValue(ControlData.PROPERTY_VISIBILITY, true); }
					}
					break;
				case "SDTVar_{INTERNALNAME}":
					{
						// Field-specific control values come from the structure item through the
						// helper, and only when an item exists.
						if (StructureItemSafe != StructureItem.Nil)
							SDTBaseFieldHelper.SetControlValue(StructureItemSafe, control, controlName);
					}
					break;
			}

		}
		#endregion
		#region "GetControlValue"
		protected override Control GetControlValue(ControlVisibilityType_Enum controlVisibilityType, string controlName)
		{
			// Names in the explicit list are resolved from the base node template; all other names
			// come from the NodeSDT template.
			bool explControl = this.GetExplicitControlDefAttributes().Any<ControlDefAttribute>(it => string.Equals(it.Name, controlName));

			Control resultControl;
			if (explControl)
				resultControl = GetControlFromNode<BaseDesignerNode>(controlVisibilityType, controlName);
			else
				resultControl = GetControlFromNode<Jalnora.SELDAZO.ObjectDesigner.UDM.NodeSDT>(controlVisibilityType, controlName);

			// The required marker shows "*" when HasRequired is true and an empty text otherwise;
			// when the structure item is null it keeps its template text.
			if (controlName == "TextBlock_var_Required_{INTERNALNAME}")
			{
				if (StructureItemSafe != null)
				{
					if (HasRequired)
						resultControl[ControlData.PROPERTY_TEXT] = "*";
					else
						resultControl[ControlData.PROPERTY_TEXT] = "";
				}
			}

			return resultControl;
		}
		#endregion
		#region "ResetRelationshipControlValues"
		public override void ResetRelationshipControlValues(string controlName)
		{
			// Only the listed control names are reset to their parent values; any other name is
			// left unchanged.
			switch (controlName)
			{
				case "TableContainer_{INTERNALNAME}":
					ResetParentControlValues(controlName);
					break;
				case "{INTERNALNAME}_ColumnsFilterSection":
					{
						Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebPanel webPanelNode = GetParent<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebPanel>();
						Grid gridNode = GetParent<Grid>();
						// Parent and grid lookups happen before the reset; the grid check then
						// needs both parents, an SDT variable and a dynamic client-control grid.
						ResetParentControlValues(controlName);

						bool isDynamicClientControlGrid = IsParentGridDynamicClientControlGrid();
						if (gridNode != null && webPanelNode != null && base.IsVariableSDT() && isDynamicClientControlGrid)
						{
							Control control = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlFactory.GetControl(webPanelNode.ContainingPart as Jalnora.SELDAZO.ObjectDesigner.WebPanel, GetControlName("TableContainer_{INTERNALNAME}"));
						}
						break;
					}
				case "{INTERNALNAME}_var_LeftText":
					{
						ResetParentControlValues(controlName);
					}
					break;
				case "{INTERNALNAME}_var_RightText":
					{
						ResetParentControlValues(controlName);
					}
					break;
			}
		}
		#endregion

		public void AddToWebPanelLayout(ObjectDesigner.WebPanel webPanel)
		{
			  // A new layout factory is created on each call and adds this node to the given web
			  // panel.
			  new Layout.SDTVariableLayoutPartFactory().AddToWebPanelLayout(webPanel, this);
		}

		#endregion

		#region Misc
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				// Visibility is copied to the structure item only when the property may change;
				// base visibility is always updated.
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil && CanChange(GenexusMetadata.PROPERTY_VISIBLE))
					StructureItemSafe.Visibility = value;

				base.Visible = value;

			}
		}

		/// <summary>
		/// Determinates if need a skip when generate.
		/// </summary>
		public override bool NeedSkip
		{
			get
			{
				// Complex or collection items are skipped during generation; nodes with no
				// structure item are not skipped.
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
				{
					if (StructureItemSafe.IsComplex || StructureItemSafe.Collection)
						return true;
					else
						return false;
				}
				return false;
			}
		}
		#endregion
		#region IGridItem Members

		[Browsable(false)]
		public bool IsVisibleInGrid
		{
			get
			{
				// A hidden item still counts as visible in the grid when CanDynamicControlsChanged
				// returns true, since its visibility may change at run time.
				bool isVisible = IsVisible;					
				if (!isVisible)
				{
					return CanDynamicControlsChanged();
				}

				return isVisible;
			}
		}

		#endregion

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.ValuesStorage property, ref object value)
		{
			// Returns true only for the visibility and read-only properties, taking the structure
			// item's value or true/false when there is none; other properties return false and
			// leave value unchanged.
			if (propertyName == GenexusMetadata.PROPERTY_VISIBLE)
			{
				if (StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
					value = StructureItemSafe.Visibility;
				else
					value = true;

				return true;
			}
			else if (propertyName == GenexusMetadata.PROPERTY_READONLY)
			{
				if(StructureItemSafe != null && StructureItemSafe != StructureItem.Nil)
					value = StructureItemSafe.IsReadOnly;
				else
					value = false;

				return true;
			}
			else
				return false;
		}			

		private void DefineVariableBasedOnSDTITem(Variable variable)
		{
			// The variable is left untouched when there is no structure item; unlike ToVariable,
			// structures keep their own length here.
			if (StructureItemSafe == StructureItem.Nil || variable == null)
				return;

			variable.Type = StructureItemSafe.DataType;
			variable.Length = StructureItemSafe.Length;
			variable.Decimals = StructureItemSafe.Decimals;
		}

		public bool GenerateRowSelectionVariable
		{
			get
			{
				// Row selection variables are needed only for collection or structure items; e.g.
				// a plain numeric field yields false.
				return
					StructureItemSafe != StructureItem.Nil &&
					StructureItemSafe != null &&
					(StructureItemSafe.Collection || StructureItemSafe.IsStructure);
			}
		}

		IList<ConditionalColumnClass> m_availableConditionalColumnClasses;

		public IList<ConditionalColumnClass> GetAvailableConditionalColumnClasses()
		{
			// Computed once and cached, so later changes to the structure item do not change the
			// returned list.
			if (m_availableConditionalColumnClasses == null)
			{
				m_availableConditionalColumnClasses = TableStylesServices.GetSTVariableConditionalColumnClass(this.StructureItemSafe);
			}

			return m_availableConditionalColumnClasses;
		}
	}
}
