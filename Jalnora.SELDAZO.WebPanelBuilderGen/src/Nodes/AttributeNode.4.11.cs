/*
 * Represents an attribute placed on a web panel designer and contributes its code generation. The
 * class attributes declare the label and text controls and the variables the node owns, each with
 * a name template built around the node's InternalName. The methods offer grid commands, emit
 * events, supply CSS classes and column metadata, and build the startup script for image-region
 * and slider controls. Most values are read through from the node's Part, Format, Data and owning
 * web panel rather than stored here; ItemID is cached on its first read.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Globalization;
using Artech.Common.Helpers.Structure;
using Artech.Common.Resources;
using Artech.Udm.Framework;
using Artech.GXplorer.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.Visualattributes;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Parts.Display;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Handlers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Handlers.WebAppHandlers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Utilities.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Schemas;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Web.DevExpress;
using Jalnora.SELDAZO.Common.Web.PanelBuilder.Extensions;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.WebFramework.DevExpress;
using Jalnora.SELDAZO.Common.Helpers.Widget;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.XmlDB;
using Jalnora.SELDAZO.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.AzureDevOps;
using Jalnora.SELDAZO.Common.FileIO;
using Jalnora.SELDAZO.Common.WidgetSchemaV2;
using Jalnora.SELDAZO.ObjectDesigner.BandDefinitionHelpers.Components;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Utilities;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.ConditionalGridColumnClass;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.Common.Framework.Commands.Types.AttributeShow;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Settings;
using Jalnora.SELDAZO.Common.CommonObjects;
using Jalnora.SELDAZO.ObjectDesigner.BandDefinitionHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Utilities.WebPanelHelpers;
using Jalnora.SELDAZO.ObjectDesigner.WebPanelStandard.Labels;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.WebPanelStandard.ImageOptions;
using Jalnora.SELDAZO.ObjectDesigner.Common.Nodes.Settings;
using Artech.Packages.SELDAZO.ObjectDesigner.Common;
using System.Collections;
using Microsoft.SqlServer.Server;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions.Navigation;
using Artech.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel.Generator.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Utilities.WebPanelHelpers.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions.BaseExceptions;
using LanviRaWebControls;
using Artech.Architecture.UI.Framework.Menus;
using Jalnora.SELDAZO.Log;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Parts.Index;
using Jalnora.SELDAZO.ObjectDesigner.GridHelpers.Components;
using Jalnora.SELDAZO.Widgets.Image;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every declared variable and control uses a name template containing {InternalName}. Two
	// attribute nodes on the same panel therefore get distinct generated names only while their
	// internal names differ.
	[NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.InherentMinimun, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.InherentMinimun, "IsVisible_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "{InternalName}_var_RightText", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.InherentMinimun, "Aggregation_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.InherentMinimun, "S_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "Table_Container_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.InherentMinimun, "SelectionSummary_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "{InternalName}_GridSettingsContainer", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "{InternalName}_var_LeftText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.InherentMinimun, "{InternalName}_ColumnsFilterSection", true)]
	/// <summary>
	/// Summary description for AttributeNode.
	/// </summary>
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{

		#region Methods

/// <summary>
/// Get the avalilable commands
/// </summary>
/// <returns>The commands included in this node</returns>
/// <example>AddOrderFromAttributeCommand, AddFilterFromAttributeCommand, AddColumnFilterFromAttributeCommand</example> 
public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
{
	// This is an iterator, so the checks run when the caller enumerates the result, not when the
	// method is called. A node outside any BaseGridNode yields an empty sequence, not null.
	if (this.IsInsideParentType<BaseGridNode>())
	{
		// The order command is left out when ordering is already generated from the column title,
		// so the same ordering is not offered twice.
		if (!this.ShouldGenerateOrderOnColumnTitle())
		{
			yield return new AddOrderFromAttributeCommand();
		}
		if(!this.DetailedSectionFilterExistsForAttribute())
		{
			// Each filter command is offered only while no filter of that kind exists for this
			// attribute yet. Once one is added, the next enumeration drops that command.
			yield return new AddFilterFromAttributeCommand();
		}
		if(!this.ColumnFilterExistsForAttribute())
		{
			yield return new AddColumnFilterFromAttributeCommand();
		}
	}
}
	
string RightText
{
	get
	{ 
		return GetControlPropertyStatic(RightTextControlName, Jalnora.SELDAZO.Common.Types.ControlInfoNode.PROPERTY_CONTROLINFO_TEXT);
	}
}
// The propertyName argument is ignored. Every property therefore resolves to the node's own Name
// as its control name.
internal override string GetPropertyBasedControlName(string propertyName)
{
	return this.Name;
}
internal override void GenerateEvents(IndentedTextWriter tw)
{
	// Base events are written first. Child events are added only for the four control types
	// listed, and any other ActualType gets the base output alone.
	base.GenerateEvents(tw);
	switch(ActualType)
	{
	case LanviRaControlType_Enum.AttributeView:
	case LanviRaControlType_Enum.Auto:
	case LanviRaControlType_Enum.Edit:
	case LanviRaControlType_Enum.Combo:
		this.GenerateEventsFromChildren(tw);
		break;
	}
}

		#endregion

		#region SELDAZO_Report

		private string _itemID;
		public string ItemID
		{
			get 
			{
				// On the first read with no explicit value, the Part's Id is copied and kept.
				// Later changes to Part are not seen, while assigning null makes the next read
				// copy Part.Id again.
				if (_itemID == null)
					this._itemID = this.Part.Id;

				return this._itemID; 
			}	
			set { this._itemID = value; }
		}

		public string LeftText { get { return GetControlPropertyStatic(LeftTextControlName, Jalnora.SELDAZO.Common.Types.ControlInfoNode.PROPERTY_CONTROLINFO_TEXT); } }
		// This is an alias rather than a separate control: the label name and LeftTextControlName
		// always match.
		public string LabelControlName { get { return this.LeftTextControlName; } }
		public int DisplayField { get; set; }
		public bool ShowDescription { get; set; }
		public bool RightSideShowDescription { get; set; }
		public int UpDown { get; set; }
		public int LeftSideDescriptionChars { get; set; }
		public bool ShowBoth { get; set; }
		public bool CodesVisible { get; set; }
		public bool SecurityLabelVisible { get; set; }

		#endregion

        // Joins the two values with an underscore. For example, ElementRelativePosition "Grid1"
        // and VariableName "Price" give "Grid1_Price".
        public string WebPanelImageResourceName
		{ get { return this.ElementRelativePosition + "_" + this.VariableName; } }

		#region Class Implementation

		// The base node has no required-marker control and returns null, so callers must handle
		// null. Because the method is virtual, derived nodes can return a real control.
		internal virtual ControlInfoNode GetRequiredTextBlockControl()
		{
			return null;
		}		

		#endregion


		#region IGenerateFormCode Members

		// Appends nothing to source at this level. Since it is virtual, derived nodes can add form
		// design markup.
		public virtual void AppendFormDesign(StringBuilder source, GenerationContext generatorContext)
		{
			// Nothing

		}
        
        #endregion

        #region Overriden Methods

        internal override string[] GetConcreteClassClasses()
        {
            // Starts from the classes the Format supplies. The helper may then replace the array
            // through ref, so the returned array can differ from the Format's.
            string[] result = this.Format.GetConcreteClassClasses();
			// When Part is not a DataItem, the `as` cast gives null and the helper leaves the
			// classes untouched.
			HandleOverWidthTextBoxClass(Part as Genexus.Common.Objects.DataItem, Data.Chars, ref result);
            return result;
        }

        internal static void HandleOverWidthTextBoxClass(DataItem att, int numberOfChars, ref string[] classBuilder)
        {
            // Returns without change when there is no data item or its declared length is zero.
            // Otherwise the item's own character count becomes the max length, compared against
            // numberOfChars in the overload.
            if ((att != null) && (att.Data.Chars != 0))
            {
                int maxLengthToUse = att.Data.Chars;
                HandleOverWidthTextBoxClass(maxLengthToUse, numberOfChars, ref classBuilder);
            }
        }

        #endregion

        #region VariableGenerator Methods

        DataItem IVariablesGenerator.EvaluatedDataItem()
        {
            // Gives null when Part is not a DataItem, so the generator gets no evaluated item for
            // non-attribute parts.
            return Part as Genexus.Common.Objects.DataItem;
        }

        #endregion

        #region IGetAvailableConditionalColumnClasses Methods
        public ConditionalGridColumnClasses GetAvailableConditionalColumnClasses()
        {
        	// The settings are looked up for this node's Model on every call, so the classes
        	// always reflect the current designer settings rather than a cached copy.
        	WebPanelDesignerSettings settings = (WebPanelDesignerSettings)DesignerSettings.Current.GetSettings(Model, typeof(WebPanelDesignerSettings));
			return settings.AvailableConditionalClasses;
        }
        #endregion IGetConditionalGridColumnClasses

        #region ICustomizableColumn Members

        string ICustomizableColumn.WebPanelName
        {
            // Both this name and IsVirtual are read from the owning web panel, not from the
            // attribute itself.
            get { return ((IWebPanelDescendant)this).WebPanel.Name; }
        }

        bool ICustomizableColumn.IsVirtual
        {
            get { return ((IWebPanelDescendant)this).WebPanel.IsVirtualTableOrTransaction; }
        }

        KBObject ICustomizableColumn.CurrentTableOrTransaction
        {
            // The column's table or transaction is the node's Part.
            // IStandardGridDataColumn.KBObject below returns the same object.
            get { return Part; }
        }

        bool ICustomizableColumn.IsValid
        {
            get
            {
                // Always true, so this column is never rejected as invalid through this interface.
                return true;
            }
        }

        #endregion

        #region IStandardGridDataColumn Members

        KBObject IStandardGridDataColumn.KBObject
        {
            get { return Part; }
        }

        #endregion

		string IElementRelativePosition.ElementRelativePosition
		{
			// Explicit implementation that forwards to the node's public ElementRelativePosition.
			get { return this.ElementRelativePosition; }
		}

		#region ImageRegion

		private string GenerateImageRegionSelectorInitialization(ControlInfoNode control)
		{
			StringBuilder sb = new StringBuilder();
			// Writes into a fresh builder and returns only the script text. It targets the control
			// by WebPanelControlName and passes the region-definition data provider along with its
			// parameter data.
			LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(sb, this.WebPanelControlName, control.ImageRegionsDefinitionDataprovider, control.ImageRegionsDefinitionDataproviderParameters.Data);
			return sb.ToString();
		}
		
		private string GenerateNumericSliderInitialization(ControlInfoNode control)
		{
			StringBuilder sb = new StringBuilder();

			// Passes the control's minimum, maximum, step and the two number-display flags in the
			// order the helper expects. Mixing up the order would silently swap slider limits or
			// flags.
			LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(sb, this.WebPanelControlName, control.NumericControlTypeMinValue, control.NumericControlTypeMaxValue, control.NumericControlTypeStep, control.NumericSliderNumberVisible, control.NumericSliderNumberReadonly);

			return sb.ToString();
		}

		#endregion
	}
}
