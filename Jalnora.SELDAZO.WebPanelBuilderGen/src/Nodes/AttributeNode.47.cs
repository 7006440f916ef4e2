/*
 * Represents one knowledge-base attribute placed on a web panel form, whether in an attributes
 * section, a filters section or a grid's column list. Its properties are stored by name through
 * GetPropertyValue and SetPropertyValue, and their defaults and visibility are settled in
 * GetDefaultValue and IsVisibleProperty, which switch on those same name strings and throw for any
 * name they do not handle. The generation methods build property dictionaries and hand them to
 * WebForm or WebLayoutHelper to produce markup, GetVariables declares the form variables the node
 * needs, and the Append methods write lines of event code. Most decisions depend on whether the
 * parent is a GridColumnsNode and on which WebFormGenerator the root WebFormNode uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.UIFramework.Controls;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Diagnostics;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Helpers.Language;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids declared by ControlDef and VariableDef ("TableContainer", "GridKey",
    // "RowSelectionVariable" and so on) are the keys later passed to GetControlNameFromId and
    // GetVariableNameFromId. The ids given to the FormVariable objects in GetVariables must match
    // them exactly, or no variable is declared under that id.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required", InternalNameVisible = true, InternalNameReadonly = true)]
    [ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ClientVisibility, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ClientVisibility, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ClientVisibility, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ClientVisibility, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ClientVisibility, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ClientVisibility, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ClientVisibility, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.ClientVisibility, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ClientVisibility, "S_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ClientVisibility, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.ClientVisibility, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ClientVisibility, "SelectionSummary_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem
    {
        // Reacts only to a change of the "Attribute" property and ignores every other property.
        // The name of the newly chosen attribute becomes the candidate internal name. The designer
        // part is then asked to assign a new internal name to this node, so CandidateInternalName
        // must be set before SetNewInternalName is called.
        public void PropertyValueChangedHandler(object sender, Jalnora.Common.Properties.PropertyValueChangedArgs e)
        {
            string objName;

            if (e.Name == "Attribute")
            {
                objName = (string)Attribute.GetName(this.FormDesignerPart.Model);
                this.CandidateInternalName = objName;
                this.FormDesignerPart.SetNewInternalName(this);
            }
        }
        #region Properties

        // In a grid column, false is passed in place of NoSkip, because IsVisibleProperty hides
        // NoSkip for nodes whose parent is a GridColumnsNode. A stale NoSkip value therefore never
        // changes a column's icon.
        public override string ImageName
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                    return IconHelper.GetIconNameFromProperties(true, this.Visible, false, false);
                else
                    return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false);
            }
        }

        // Falls back to the base caption while no attribute reference is set. Otherwise the
        // caption is the attribute's name, resolved against the designer part's model.
        public override string InternalCaption
        {
            get
            {
                if (Attribute == null)
                    return base.InternalCaption;
                return (string)Attribute.GetName(this.FormDesignerPart.Model);
            }
        }
        #endregion

        #region Commands

        // Lazy iterator that offers commands only inside a BaseGridNode. Each command is offered
        // only while the item it would create is absent. The order check goes through
        // ShouldGenerateOrderOnColumnTitle, which is true only when the parent GridNode orders
        // through a user control and an order already exists. An existing order in a grid without
        // that user control therefore still leaves the add-order command available.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!this.IsInsideParentType<BaseGridNode>())
                yield break;

            if (!ShouldGenerateOrderOnColumnTitle())
            {
                yield return new AddOrderFromAttributeCommand();
            }
            if (!DetailedSectionFilterExistsForAttribute())
            {
                yield return new AddFilterFromAttributeCommand();
            }
            if (!ColumnFilterExistsForAttribute())
            {
                yield return new AddColumnFilterFromAttributeCommand();
            }
        }

        #endregion

        #region Auxiliary Functions

        // Resolves the reference against the model and returns null when the object is not an
        // Attribute. The Attribute reference itself must be set. Callers such as the "Description"
        // and "AutoResize" default cases check the reference before calling this.
        public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
        }
        #endregion

        #region IVariablesGenerator Members
        // Lazily yields up to five variables, each tagged with an id declared by a VariableDef on
        // the class. The first three checks do not need a grid object. The last two run only after
        // a BaseGridNode ancestor has been found, and the iterator stops early when there is none.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varParts)
        {
            // The grid key variable is declared only when this node is part of the selection key
            // and NeedShowGridKey holds. NeedShowGridKey requires the parent grid to list this
            // node among its GridAttributes and to need a grid key. The variable is based on the
            // attribute, so it takes on the attribute's type.
            if (this.SelectedKey && NeedShowGridKey)
            {
                Jalnora.Genexus.Common.Variable gridKeyVar = new Jalnora.Genexus.Common.Variable(varParts);
                gridKeyVar.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(gridKeyVar, "GridKey");
            }

            // A boolean variable is declared only for visible nodes whose parent GridNode allows
            // runtime column selection and generates grid settings.
            if (this.Visible && NeedsIsVisibleVariable())
            {
                Jalnora.Genexus.Common.Variable enabledVariable = new Jalnora.Genexus.Common.Variable(varParts);
                enabledVariable.Type = eDBType.BOOLEAN;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(enabledVariable, "IsVisibleVariable");
            }

            // Declared under the same conditions as GenerateRowSelectionVariable: the grid lists
            // this node, it generates new row selection, and the attribute's data type supports
            // selection.
            if (GenerateRowSelectionVariable)
            {
                Jalnora.Genexus.Common.Variable gridSelectedVariable = new Jalnora.Genexus.Common.Variable(varParts);
                gridSelectedVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(gridSelectedVariable, "RowSelectionVariable");
            }

            // The remaining two variables need the grid, so the iterator ends here when the node
            // is outside any grid.
            BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
            if (parentGrid == null)
                yield break;

            // Although the local is named for aggregation, this variable is yielded under the
            // "SelectionSummaryVariable" id and is based on the attribute itself.
            if (parentGrid.ContainsGridItemInSummary(this))
            {
                Jalnora.Genexus.Common.Variable aggregationSummaryVariable = new Jalnora.Genexus.Common.Variable(varParts);
                aggregationSummaryVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(aggregationSummaryVariable, "SelectionSummaryVariable");
            }

            // GetEffectiveIncludeAggregation returns something other than None only for a grid
            // column whose attribute resolves to a NUMERIC Attribute. That is why the attribute
            // resolved on the next line is not null here.
            if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Variable aggregationVariable = new Jalnora.Genexus.Common.Variable(varParts);
                // The aggregation variable copies the attribute's decimals and sign. Its length,
                // however, comes from the KB property MAX_NUMERIC_LEN rather than from the
                // attribute.
                aggregationVariable.Type = eDBType.NUMERIC;
                aggregationVariable.Decimals = attribute.Decimals;
                aggregationVariable.Signed = attribute.Signed;
                // The thousand separator is taken from the attribute's domain when the attribute
                // is based on one, and from the attribute otherwise.
                if (attribute.DomainBasedOn != null)
                    ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attribute.DomainBasedOn));
                else
                    ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attribute));
                aggregationVariable.Length = ((Jalnora.Common.Properties.PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");

                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(aggregationVariable, "AggregationVariable");
            }
        }

        #endregion

        #region Complex properties

        #region BASE
        // A required reference to an existing Attribute: neither "none" nor a missing object is
        // accepted. Most defaults in GetDefaultValue, such as Description, Theme, AutoResize,
        // Width, Height and SelectedKey, are derived from this attribute.
        [NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        // The default value comes from the "Description" case of GetDefaultValue. That case uses
        // the attribute's description, or the singular form of the internal name when no attribute
        // is set.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Defaults to true. A false value makes AppendInitializationCode and
        // AppendFreeStyleRefreshCode emit hide code. For grid columns the value is passed into the
        // column markup instead.
        [NodePropertyDefinition, Category("Form"), DefaultValue(true)]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        // Hidden by IsVisibleProperty when the parent is a GridColumnsNode.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        // Shown only while the "Visible" value in the property bag is true. When not empty, it is
        // emitted as the "title" property after WebLayoutHelper.ParseQuotesInText.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }
        #endregion

        #region Left and Right Text

        // When not empty, it is emitted as a separate text block in front of the attribute in
        // GetWebForm. It is hidden for grid columns and for invisible nodes.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        // The counterpart of LeftText, emitted as a text block after the attribute.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        // Emitted as "GxFormat", which holds the value's position in
        // Enum.GetValues(typeof(Format_Enum)) rather than the value itself. For example, the third
        // value in that array is emitted as 2. Reordering or inserting enum values therefore
        // changes the numbers emitted.
        [NodePropertyDefinition, Category("Form")]
        public Format_Enum Format
        {
            get { return GetPropertyValue<Format_Enum>("Format"); }
            set { SetPropertyValue("Format", value); }
        }
        #endregion

        #region Image

        // By default this is the node's description, but only when the attribute is a BITMAP. When
        // not empty, it is emitted as "alt".
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeDefaultValueResolver("Attribute"), BaseDesignerNodeVisibleResolver("Attribute")]
        public string AlternateText
        {
            get { return GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }
        #endregion

        #region Grid section

        // Only shown for grid columns. AppendConditionalCellClassCode turns each condition and
        // class pair into a Case branch.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { SetPropertyValue("ConditionalCellClasses", value); }
        }

        // Holds the raw choice. Generation reads it through GetEffectiveIncludeAggregation, which
        // forces None outside grid columns and for attributes that are not NUMERIC.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public IncludeAggregation_Enum IncludeAggregation
        {
            get { return GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
            set { SetPropertyValue("IncludeAggregation", value); }
        }

        #endregion

        #region Behaviour

        // When true, the grid column is also emitted with "ColReadOnly" set to true.
        [NodePropertyDefinition, Category("Behaviour"), DefaultValue(false)]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        // The default is true only when the attribute belongs to the primary key of the root level
        // of the parent grid's base transaction; see the "SelectedKey" case of GetDefaultValue.
        [NodePropertyDefinition, Category("Behaviour"), Description("Include In Selection Key"), BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        // Shown only for grid columns whose parent GridNode allows runtime column selection.
        [NodePropertyDefinition, Category("Behaviour"), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true)]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        // Shown only when both the grid and this column allow runtime column selection.
        [NodePropertyDefinition, Category("Behaviour"), BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection"), DefaultValue(true)]
        public bool SelectedByDefault
        {
            get { return GetPropertyValue<bool>("SelectedByDefault"); }
            set { SetPropertyValue("SelectedByDefault", value); }
        }

        // Shown only for grid columns whose parent GridNode generates an export.
        [NodePropertyDefinition, Category("Behaviour"), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true)]
        public bool UseInExport
        {
            get { return GetPropertyValue<bool>("UseInExport"); }
            set { SetPropertyValue("UseInExport", value); }
        }
        #endregion

        #region Appearance
        // Read through BaseDesignerNode.GetClassType. Its default depends on where the node sits:
        // grid column, filters, box or the remaining placements; see the "Theme" case of
        // GetDefaultValue.
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.SDT_Attribute), NodePropertyDefinition, Category("Appearance"), Description("Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType Theme
        {
            get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // Shown only when the description is not empty and the parent is not a GridColumnsNode.
        // Its default is computed by GetDescriptionThemeDefaultValue.
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.TextBlock), NodePropertyDefinition, Category("Appearance"), Description("Description Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        public ClassType DescriptionTheme
        {
            get { return (ClassType)BaseDesignerNode.GetClassType(this, "DescriptionTheme"); }
            set { SetPropertyValue("DescriptionTheme", value); }
        }

        // Relevant only for BINARY attributes. It is shown and emitted as "PROP_BLOB_DISPLAY" only
        // in that case.
        [NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeVisibleResolver("OnParentChange:Attribute"), DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Display_Enum._2DControl)]
        public Jalnora.Genexus.Common.Properties.ATT.Display_Enum Display
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Display_Enum>("Display"); }
            set { SetPropertyValue("Display", value); }
        }

        // The getter never returns null: a missing class becomes a ClassType with an empty name.
        // As a result, the null checks on LeftTextTheme in GetWebForm always take the ToString
        // branch.
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.TextBlock), NodePropertyDefinition, Category("Appearance"), Description("Left Text Class"), BaseDesignerNodeVisibleResolver("LeftText"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType LeftTextTheme
        {
            get
            {
                ClassType classType = (ClassType)BaseDesignerNode.GetClassType(this, "LeftTextTheme");

                if (classType == null)
                    return new ClassType((KBModel)this.FormDesignerPart.Model, "");

                return classType;
            }
            set { SetPropertyValue("LeftTextTheme", value); }
        }

        // Same null replacement as LeftTextTheme, applied to the right-hand text.
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.TextBlock), NodePropertyDefinition, Category("Appearance"), Description("Right Text Class"), BaseDesignerNodeVisibleResolver("RightText"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType RightTextTheme
        {
            get
            {
                ClassType classType = (ClassType)BaseDesignerNode.GetClassType(this, "RightTextTheme");
                if (classType == null)
                    return new ClassType((KBModel)this.FormDesignerPart.Model, "");

                return classType;
            }
            set { SetPropertyValue("RightTextTheme", value); }
        }

        #endregion
        #region Appearance Dimensions
        // The default is the attribute's own "AutoResize" property, or true when no attribute is
        // set. When true, Width and Height are hidden and not emitted.
        [NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeDefaultValueResolver("Attribute")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Checked by MeasureValidResolver. Outside grid columns the default is the attribute's
        // "GxWidth" property; in grid columns it is an empty string.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), Category("Appearance"), BaseDesignerNodeDefaultValueResolver("BasedOn"), BaseDesignerNodeVisibleResolver("AutoResize")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Same rules as Width, using the attribute's "GxHeight" property.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), Category("Appearance"), BaseDesignerNodeDefaultValueResolver("BasedOn"), BaseDesignerNodeVisibleResolver("AutoResize")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        #endregion

        #region Responsive Design

        // The default comes from the "ShowInExtraSmall" case of GetDefaultValue. In a grid with a
        // base transaction it is true for that transaction's description attribute; without one it
        // is true for the first child only.
        [NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        // The defaults cascade: ShowInSmall takes ShowInMedium, which takes ShowInLarge, which
        // defaults to true. With nothing set, all three are therefore true, and clearing
        // ShowInLarge alone turns the medium and small defaults false as well.
        [NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInMedium"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInLarge"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition, Category("Responsive Design"), DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }
        #endregion

        #endregion

        #region Validation

        // Rejects attributes that belong to the grid directly inside a MultipleSelectionNode. It
        // reports one error positioned at this node and returns false; in every other case it
        // returns true.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.IsMultirowGridData)
            {
                output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }
        #endregion

        #region IGetDefaultValue Members
        // Each handled name returns, and any other name falls through to the exception at the end.
        // Returning true means a value was supplied. Cases that return value != null report false
        // when they have no default, for example Theme for a grid column without an attribute.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "ShowInExtraSmall":
                    {
                        // Uses GetParentBaseGridNode, which walks the whole parent chain. When the
                        // grid has a base transaction, the value is true only if the first
                        // structure attribute with this attribute's name is a description
                        // attribute.
                        BaseGridNode gridNode = GetParentBaseGridNode();
                        if (gridNode != null && gridNode.BaseTrn != null)
                        {
                            Transaction baseTransaction = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            IEnumerable<TransactionAttribute> trnAttributes = baseTransaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == (string)Attribute.GetName(this.FormDesignerPart.Model));
                            value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                        }
                        else
                        {
                            // Without a base transaction, only the first child of the parent shows
                            // on extra-small screens by default.
                            value = this.Parent.Children.First() == this;
                        }
                        return true;
                    }

                case "LeftTextTheme":
                    // Generators other than GeneXusWebForms get a dedicated left-text class, while
                    // GeneXusWebForms gets "SideLabel". The value is never null, so this case
                    // always returns true.
                    if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.GeneXusWebForms)
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    return value != null;

                case "RightTextTheme":
                    // Mirrors LeftTextTheme with the right-text class.
                    if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.GeneXusWebForms)
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    return value != null;

                case "AlternateText":
                    // Only image (BITMAP) attributes get the description as their default. When
                    // the attribute is not an image, or the description is null, the case returns
                    // false.
                    value = null;
                    if (IsImageAttribute(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                        value = properties.GetPropertyValue<string>("description");
                    return value != null;

                case "Description":
                    // Without an attribute, the default is the singular form of the internal name.
                    // With one, DescriptionHelper builds the description from the panel settings,
                    // passing true for every parent except GridColumnsNode.
                    if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") == null)
                    {
                        value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                    }
                    else
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                        value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), attribute, this.Parent.GetType() != typeof(GridColumnsNode));
                    }
                    return true;

                case "Theme":
                    value = null;
                    // The order of these checks matters: the grid-column case is tested first,
                    // then filters, then the AttributesNode parent. A grid column gets
                    // "Attribute_Image_Grid" for BITMAP attributes and "Attribute_Grid" for
                    // others. It gets no class at all while the attribute is unset.
                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") != null)
                        {
                            if (GetAttribute().Type != eDBType.BITMAP)
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                        }
                    }
                    else if (this.IsInsideParentType<FiltersNode>())
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
                    }
                    else
                    {
                        // An AttributesNode placed under a grid or a multiple selection node gives
                        // "Attribute_Box". Every other placement, including one with no
                        // AttributesNode ancestor, gives "Attribute_Trn".
                        AttributesNode attributesNode = this.GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                    }
                    return value != null;

                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;

                case "AutoResize":
                    // Reads the attribute's own "AutoResize" property through the PropertiesObject
                    // cast. With no attribute set, the default is true.
                    if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") != null)
                        value = ((Jalnora.Common.Properties.PropertiesObject)GetAttribute()).GetPropertyValue<bool>("AutoResize");
                    else
                        value = true;
                    return true;

                case "Width":
                case "Height":
                    {
                        // Maps the property name to the attribute property: "Width" to "GxWidth"
                        // and "Height" to "GxHeight". Grid columns, and nodes without an
                        // attribute, get an empty string.
                        Jalnora.Genexus.Common.Objects.Attribute attribute = properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") != null ? GetAttribute() : null;
                        if (attribute != null && !(this.Parent is GridColumnsNode))
                            value = ((Jalnora.Common.Properties.PropertiesObject)attribute).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                        else
                            value = "";
                        return true;
                    }

                case "SelectedKey":
                    {
                        // Starts from false and becomes true only when the parent grid lists this
                        // node, has a base transaction, and that transaction's root level has a
                        // primary-key attribute with the same name. Primary keys of deeper levels
                        // are not checked.
                        value = false;
                        BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                        if (parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.BaseTrn != null)
                        {
                            Transaction baseTransaction = parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            if (((TransactionLevel)baseTransaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == GetAttribute().Name) != null)
                                value = true;
                        }
                        return true;
                    }

                default:
                    break;
            }

            // Reached for any property name that has no case above. The message names the property
            // and this node's path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }


        // GeneXusWebForms always gets "Label". Other generators pick a filter, box or
        // remaining-placement class, adding "_Block" when DescriptionLayout is "Top". For example,
        // a node in an AttributesNode under a grid with a "Top" layout gets
        // "TextBlock_BoxTitle_Block", and with "Left" it gets "TextBlock_BoxTitle".
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GeneXusWebForms)
                return new ClassType(this.Model, "Label");
            else if (this.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(this.Model, string.Format("TextBlock_FilterDesc{0}",
                    this.DescriptionLayout == "Top" ? "_Block" : ""));
            }

            AttributesNode attributesNode = this.GetParent<AttributesNode>();
            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
            {
                return new ClassType(this.Model, string.Format("TextBlock_BoxTitle{0}",
                    this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
            else
            {
                return new ClassType(this.Model, string.Format("TextBlock_TrnAttDesc{0}",
                    this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
        }

        // Returns the nearest BaseGridNode ancestor, or null when there is none. Each ancestor is
        // cast to BaseDesignerNode, so the walk expects every ancestor up to the root to be one.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode parentNode = (BaseDesignerNode)this.Parent;
            while (parentNode != null && !(parentNode is BaseGridNode))
            {
                parentNode = (BaseDesignerNode)parentNode.Parent;
            }
            return (BaseGridNode)parentNode;
        }

        // Decides, by property name, whether the designer shows a property. Any name not handled
        // here throws, so every property carrying a visibility resolver needs a case.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LeftText":
                case "RightText":
                    return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    // A left-text class only matters once there is left text to style, so it also
                    // requires a non-empty LeftText in the bag.
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "DescriptionTheme":
                    // Hidden when there is no description, and for grid columns.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
                case "UseInExport":
                    // Assumes a GridColumnsNode always sits directly under a GridNode, because the
                    // result of the as-cast is used without a null check.
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).ShouldGenerateExport();
                case "IncludeAggregation":
                    {
                        // Uses the same rule as GetEffectiveIncludeAggregation: a grid column
                        // whose attribute resolves to a NUMERIC Attribute.
                        if (!(this.Parent is GridColumnsNode))
                            return false;
                        Jalnora.Genexus.Common.Objects.Attribute attr = Attribute == null ? null : Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return attr != null && attr.Type == eDBType.NUMERIC;
                    }
                case "Display":
                    {
                        // Shown only for BINARY attributes, which are also the only ones that emit
                        // "PROP_BLOB_DISPLAY".
                        Jalnora.Genexus.Common.Objects.Attribute attr = Attribute == null ? null : Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return attr != null && attr.Type == eDBType.BINARY;
                    }
                case "Width":
                case "Height":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "AlternateText":
                    // Shown only when the referenced attribute is a BITMAP.
                    bool isImage = IsImageAttribute(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("attribute"), this.Model);
                    return isImage;
                case "AllowRuntimeColumnSelection":
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The four responsive flags are shown only for grid columns and only under the
                    // GeneXusWebForms generator, which is where GetResponsiveWebFormGrid uses
                    // them.
                    return (this.Parent is GridColumnsNode) && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GeneXusWebForms;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        // Returns false when the reference is null or does not resolve to an Attribute. Otherwise
        // it returns true only for BITMAP attributes.
        private bool IsImageAttribute(Jalnora.Architecture.Common.Objects.KBObjectReference kbObjectReference, KBModel model)
        {
            if(kbObjectReference != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (att != null)
                {
                    return att.Type == eDBType.BITMAP;
                }
            }
            return false;
        }
        #endregion

        #region generation code
        // Builds a text block whose control name is "TextBlock_att_" followed by the internal
        // name; for example, InternalName "Price" gives "TextBlock_att_Price". It uses the
        // description class, or an empty class name when that is null.
        public string GenerateWebDescription
        {
            get
            {
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName),
                                                       DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty,
                                                       this.Description);
            }
        }

        // Builds the properties for an attribute outside grids. Dictionary.Add throws on a
        // duplicate key, so ControlInfo must not supply keys that are added after it:
        // "AutoResize", "title", "alt", "GxWidth", "GxHeight" or "PROP_BLOB_DISPLAY".
        private Dictionary<string, Object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, Object> properties = new Dictionary<string, Object>();

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            ControlInfoNode controlInfoNode;
            // The optional ControlInfo child node contributes its own properties into the same
            // dictionary.
            if ((controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
                controlInfoNode.GetControlInfoProperties(properties);

            properties.Add("AutoResize", AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);

            // Explicit sizes are emitted only when AutoResize is off, and only when not empty.
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("GxWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("GxHeight", Height);
                }
            }

            // A missing reference, or one that does not resolve to an Attribute, simply skips the
            // display property.
            Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute==null ? null : this.Attribute.GetKBObject(base.Model) as
             Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute != null && attribute.Type == eDBType.BINARY)
                properties.Add("PROP_BLOB_DISPLAY", this.Display);

            return properties;
        }


        // Column counterpart of GetPropertiesForAttributesSectionAttribute, using column keys
        // "ColAutoResize" and "ColWidth", while height is still "Height". GxFormat is added last
        // here, so ControlInfo must not supply it either, or Add throws.
        private Dictionary<string, Object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, Object> properties = new Dictionary<string, Object>();

            properties.Add("ReturnOnClick", ReturnOnClick);
            // A return-on-click column is also marked read-only.
            if (ReturnOnClick)
                properties.Add("ColReadOnly", true);

            ControlInfoNode controlInfoNode;
            if ((controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
                controlInfoNode.GetControlInfoProperties(properties);

            properties.Add("ColAutoResize", AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);


            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute==null ? null : this.Attribute.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute != null && attribute.Type == eDBType.BINARY)
                properties.Add("PROP_BLOB_DISPLAY", this.Display);

            return properties;
        }
        #endregion

        #region IWebFormGenerator Members

        // A grid column yields a single GridAttribute entry. Any other placement yields the
        // attribute surrounded by its optional text blocks. For example, InternalName "Price" with
        // left text gives a text block named "Price_att_LeftText" before the attribute.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, Object> gridProperties = GetPropertiesForGridAttribute();
                // Server-side sort classes are requested only when the column can order from its
                // title and the panel settings enable GenerateColumnHeaderSortingInServer. The
                // indexer overwrites any "ColumnClass" that ControlInfo added.
                gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
                sb.Append(WebForm.GridAttribute((string)this.Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, this.Visible, null, gridProperties));
                return sb.ToString();
            }

            string attributeName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
            Dictionary<string, Object> properties;
            properties = GetPropertiesForAttributesSectionAttribute();

            if (!string.IsNullOrEmpty(LeftText))
                sb.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
            sb.Append(WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, properties));
            if (!string.IsNullOrEmpty(RightText))
                sb.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));

            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        // Uses the same split as GetWebForm, but produces the responsive layout through
        // WebLayoutHelper.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
                return this.GetResponsiveWebFormGrid();

            return this.GetResponsiveWebFormAttributesSection();
        }

        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, Object> properties = this.GetPropertiesForAttributesSectionAttribute();
            this.AppendAbstractSpecificProperties(properties);
            return WebLayoutHelper.Attribute((string)Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, properties);
        }

        // Uses the indexer, so it overwrites rather than throws when ControlInfo already set
        // "labelPosition". The label is turned off when there is no description, or when
        // WebFormHelper decides the description is generated as a separate control.
        private void AppendAbstractSpecificProperties(Dictionary<string, Object> properties)
        {
            if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
        }

        // Assumes a GridNode ancestor exists, because ColumnFiltersExistForColumn is called on it
        // without a check. The responsive classes depend on column filters, server-side sorting
        // and the four ShowIn flags. "ColVisible" carries the Visible property into the column.
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, Object> properties = this.GetPropertiesForGridAttribute();
            bool generateOrderOnColumnTitle = this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;

            properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), generateOrderOnColumnTitle, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

            properties["ColVisible"] = this.Visible;

            return WebLayoutHelper.SimpleGridAttribute((string)Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, properties);
        }
        #endregion

        #region Dependant Nodes
        // Looks through every descendant Variable of the grid's FiltersNode for one based on this
        // attribute, comparing ObjKey with EntityKey, and displayed in the DetailedSection. The
        // null-conditional operators make a missing FiltersNode or BasedOn count as "not found".
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            return gridNode != null && gridNode.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => ((v as VariableNode)?.BasedOn)?.ObjKey == this.Attribute?.EntityKey && (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedSection) != null;
        }

        // Same search as DetailedSectionFilterExistsForAttribute, but it matches filters displayed
        // as a SearchField.
        internal bool ColumnFilterExistsForAttribute()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            return gridNode != null && gridNode.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => ((v as VariableNode)?.BasedOn)?.ObjKey == this.Attribute?.EntityKey && (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.SearchField) != null;
        }

        // True when one of the grid's SimpleOrderNode children under its OrdersNode orders by this
        // attribute's EntityKey. It is false when there is no OrdersNode.
        internal bool OrderExistsForAttribute()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            return gridNode != null && gridNode.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute?.EntityKey == this.Attribute?.EntityKey) != null;
        }
        #endregion

        #region Auxiliary Functions

        // Both conditions must hold: the nearest GridNode orders through a user control, and an
        // order on this attribute exists.
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            GridNode gridParentNode = this.GetParent<GridNode>();

            if (gridParentNode != null && gridParentNode.ShouldGenerateOrderByUserControl() && OrderExistsForAttribute())
            {
                return true;
            }

            return false;
        }
        #endregion
        #region Descriptions Layout

        // The nearest AttributesNode that implements IDescriptionsLayout wins, then the nearest
        // FiltersNode. Without either, the layout is "Left". GetDescriptionThemeDefaultValue
        // compares this value against "Top".
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout parentType =
                        CommonHelpers.GetParentType<AttributesNode>(this) as IDescriptionsLayout;

                parentType = (parentType == null) ? CommonHelpers.GetParentType<FiltersNode>(this) : parentType;

                if (parentType != null)
                {
                    return parentType.DescriptionsLayout;
                }

                return "Left";
            }
        }
        #endregion

        // True only when this node is listed among the attributes of the grid that is a direct
        // child of the nearest MultipleSelectionNode. InternalValidateData rejects that case.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelection = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
                if (multipleSelection != null)
                {
                    BaseGridNode grid = multipleSelection.GetChildByType<BaseGridNode>();
                    if (grid != null)
                    {
                        return grid.GridAttributes.Contains(this);
                    }
                }

                return false;
            }
        }

        #region IGridControlProperties Members

        // Requires a grid ancestor that lists this node and needs a grid key. GetVariables pairs
        // this with SelectedKey.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                bool relatedGridItemFound = parentGrid != null && parentGrid.GridAttributes.Contains(this);
                return parentGrid != null && relatedGridItemFound && parentGrid.NeedGenerateGridKey;
            }
        }

        // Looks up the name of the variable declared under the "GridKey" id.
        public string GridKeyVariableName
        {
            get { return ((BaseDesignerNode)this).GetVariableNameFromId("GridKey"); }
        }

        public string AggregationVariableName
        {
            get { return ((BaseDesignerNode)this).GetVariableNameFromId("AggregationVariable"); }
        }

        // Gives None for anything but a grid column whose attribute resolves to a NUMERIC
        // Attribute. Otherwise it returns the stored IncludeAggregation choice.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            if (!(this.Parent is GridColumnsNode))
                return IncludeAggregation_Enum.None;

            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute == null ? null : Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute == null || attribute.Type != eDBType.NUMERIC)
                return IncludeAggregation_Enum.None;

            return IncludeAggregation;
        }

        public string GridRowSelectionVariableName
        {
            get { return ((BaseDesignerNode)this).GetVariableNameFromId("RowSelectionVariable"); }
        }

        public string SelectionSummaryVariableName
        {
            get { return ((BaseDesignerNode)this).GetVariableNameFromId("SelectionSummaryVariable"); }
        }

        // Returns a new dictionary on each call, so callers may change it freely.
        public Dictionary<string, Object> GetPropertiesForGridControl()
        {
            return this.GetPropertiesForGridAttribute();
        }

        // False outside a grid, or when the grid does not list this node. Otherwise the grid's new
        // row selection setting decides, unless the attribute's data type cannot be used for
        // selection.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                if ((parentGrid != null) && parentGrid.GridAttributes.Contains(this))
                {
                    return parentGrid.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.Model);
                }
                return false;
            }
        }

        // GetVariables also requires the node itself to be visible before declaring the variable.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            return gridNode != null && gridNode.AllowRuntimeColumnSelection && gridNode.ShouldGenerateGridSettings();
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        public string GetColumnFiltersSectionControlName()
        {
            return this.GetControlNameFromId("ColumnsFilterSection");
        }
        // Writes one event-code line assigning ColumnHeaderClass to the column named after the
        // attribute. Each class becomes "ThemeClass:" followed by its name, and the classes are
        // joined with a literal space. For example, classes A and B on attribute Price give:
        // Price.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B
        internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
        {
            string controlName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);

            string value;
            List<string> classes;
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GeneXusWebForms)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                bool generateSortingInServer = this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
                classes = WebLayoutHelper.GetHTMLColumnClasses(generateSortingInServer);
            }
            value = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());

            sb.AppendLine(controlName + ".ColumnHeaderClass = " + value);
        }

        // With conditional classes it writes a Do Case block. Each Case appends its class to the
        // base column classes, and rowClass is added only in the Otherwise branch. For example,
        // base A, condition "&Q > 1" with class R, and rowClass O give: Do Case, Case &Q > 1,
        // Price.ColumnClass = ThemeClass:A + !" " + ThemeClass:R, Otherwise, Price.ColumnClass =
        // ThemeClass:A + !" " + ThemeClass:O, EndCase.
        public void AppendConditionalCellClassCode(System.Text.StringBuilder sb, string rowClass)
        {
            string controlName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);

            List<string> classes;
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GeneXusWebForms)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                bool generateSortingInServer = this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
                classes = WebLayoutHelper.GetHTMLColumnClasses(generateSortingInServer);
            }

            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                string baseClassesValue = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass condClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + condClass.Condition);
                    sb.AppendLine(controlName + ".ColumnClass = " + baseClassesValue + " + !\" \" + " + "ThemeClass:" + condClass.ClassName);
                }

                sb.AppendLine("Otherwise");
                if (!string.IsNullOrEmpty(rowClass))
                    classes.Add(rowClass);
                string otherwiseValue = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine(controlName + ".ColumnClass = " + otherwiseValue);
                sb.AppendLine("EndCase");
            }
            else
            {
                // Without conditions, a single assignment carries the base classes plus rowClass
                // when rowClass is not empty.
                if (!string.IsNullOrEmpty(rowClass))
                    classes.Add(rowClass);
                string joinClassesValue = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine(controlName + ".ColumnClass = " + joinClassesValue);
            }
        }
        // Under the Classic generator, or when WebFormHelper says so, only the attribute control
        // itself is hidden. Otherwise the whole table container declared by the "TableContainer"
        // ControlDef is hidden. This expects the root element to be a WebFormNode.
        private void HideAttribute(System.Text.StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic || WebFormHelper.ShouldHideItem(this))
            {
                sb.AppendLine((string)this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
                return;
            }
            sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
        }
        #endregion


        #region IWebPanelGenerator
        // Invisible grid columns and attributes inside free-style grids emit nothing here. Grid
        // columns carry their visibility in the column markup ("ColVisible" or the visible
        // argument of GridAttribute) instead.
        public void AppendInitializationCode(StringBuilder sb)
        {
            if (this.Visible == false)
            {
                if (this.IsInsideParentType<FreeStyleGridNode>() || (this.Parent is GridColumnsNode))
                {
                    return;
                }
                this.HideAttribute(sb);
            }
        }

        // Unlike AppendInitializationCode, this does not skip nodes inside a FreeStyleGridNode, so
        // hidden attributes there get their hide code at this point.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!this.Visible)
            {
                this.HideAttribute(sb);
            }
        }
        #endregion


        #region IGridItem
        // Expects the reference to resolve to an Attribute, because the result of the as-cast is
        // used directly.
        public Jalnora.Genexus.Common.eDBType DataType
        {
            get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
        }

        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get { return this.GetAttribute(); }
        }

        string IGridItem.InternalName
        {
            get { return ((BaseDesignerNode)this).InternalName; }
        }

        // The attribute's name. EffectiveVarAttName returns the same value.
        public string ValueExpression
        {
            get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }
        #endregion

        #region IReportField

        // CompleteName and FieldName both return the attribute's name. IsVariable is always false,
        // because this node refers to an attribute, not a variable.
        public string CompleteName
        {
            get { return this.GetAttribute().Name; }
        }

        public string FieldName
        {
            get { return this.GetAttribute().Name; }
        }

        public bool IsVariable
        {
            get { return false; }
        }

        #endregion

        #region ISdtNodeProperty

        public bool Required { get { return false; } }

        // True once DescriptionTheme differs, by name, from the computed default. For example,
        // under GeneXusWebForms the default is "Label", so any other class forces a separate
        // description. DescriptionTheme must not be null here.
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
            }
        }

        public bool IsVariableControl
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region IDataItem
        public Jalnora.Genexus.Common.ITypedObject GetTypeInfo()
        {
            return this.GetAttribute();
        }

        public string EffectiveVarAttName
        {
            get { return this.ValueExpression; }
        }

        public string GetContextualHelpValue()
        {
            return String.Empty;
        }

        public string GetContextualHelpImageControlName()
        {
            return null;
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        #endregion
        #region ISdtGenerator Members

        // Returns the class name, or an empty string when no description class is set.
        public string GetDescriptionTheme()
        {
            return DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty;
        }

        // These control-name getters map to the ControlDef ids on the class: "TableContainer",
        // "Label", "LeftText" and "RightText".
        public string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("TableContainer");
        }

        public string GetLabelControlName()
        {
            return this.GetControlNameFromId("Label");
        }

        public string GetLeftTextControlName()
        {
            return this.GetControlNameFromId("LeftText");
        }

        public string GetRightTextControlName()
        {
            return this.GetControlNameFromId("RightText");
        }

        // Both getters pass the class through CommonHelpers, and LeftTextTheme and RightTextTheme
        // never return null.
        public string GetLeftTextTheme()
        {
            return CommonHelpers.GetLeftTextClasses(LeftTextTheme);
        }

        public string GetRightTextTheme()
        {
            return CommonHelpers.GetRightTextClasses(RightTextTheme);
        }



        #endregion

        #region IGetAvailableConditionalColumnClasses Members

        // Splits the comma-separated settings value and trims each entry. For example, "A, B ,C"
        // gives A, B and C. Empty entries are kept, so "A,,B" gives A, an empty string and B.
        public string[] GetAvailableClasses()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new[] { ',' }).Select(s => s.Trim()).ToArray();
        }
        #endregion




        public void AppendAssignmentValueCode(System.Text.StringBuilder sb)
        {

        }

        #region IReferenceGridColumn implementation
        // Returns this column's own setting without consulting the grid's
        // AllowRuntimeColumnSelection.
        public bool GetHasRunTimeColumnSelection()
        {
            return this.AllowRuntimeColumnSelection;
        }

        public void AppendGetColumnSelectionVisibilityCode(System.Text.StringBuilder sb)
        {

        }
        #endregion

        // Grid columns point to one help page and every other placement to another.
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
                return 20007;
            return 19988;
        }
    }
}
