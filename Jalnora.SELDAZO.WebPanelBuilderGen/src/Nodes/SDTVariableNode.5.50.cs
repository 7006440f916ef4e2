/*
 * Describes a designer node bound to one member of an SDT, chosen by an SDT reference and a
 * dot-separated FieldSpecifier path. It resolves that member through the SDT structure part to get
 * its type, generated member name and an indexed access path. Inside a grid it writes code text
 * that sets the grid column's header and cell classes, with an optional Do Case block for
 * conditional classes. It also hands the web form generator its control names, theme names and the
 * CSS classes allowed for conditional columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.HtmlNodes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Helpers.Types;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.BaseNodes;
using Jalnora.Common.Exceptions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers.Security;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.AttributesImporter;
using Jalnora.Genexus.Common.Objects.Attributes;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each attribute is the key that GetDesignerFunction is called with
	// below ("Variable", "Label", "TableContainer" and so on); the template next to it puts the
	// node's InternalName into the control or variable name.
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Walks FieldSpecifier one segment at a time from the structure root and builds a path
		// that indexes every collection level with Item(0). For a root that is not a collection, a
		// collection level Customer and a field Name, "Customer.Name" gives
		// "Customer.Item(0).Name". It returns null when the path stops on a level or has segments
		// left after a plain field.
		private string GetFieldSpecifier() {
			SDT sdtObject = this.GetSDTFromReference(this.SDT);
			SDTStructurePart part = sdtObject.Parts.Get<SDTStructurePart>();
			string[] items = this.FieldSpecifier.Split('.');
			StringBuilder builder = new StringBuilder();

			// Holds the index of the last segment that was matched, so the check after the loop
			// can tell whether every segment was used.
			int lastIndex = 0;
			ISDTStructureItem levelOrField = part.SDTStructure.Root;
			for (int i = 0; i < items.Length; i++)
			{
				SDTLevel level = levelOrField as SDTLevel;

				// A plain field has no children, so any segments after it cannot be resolved and
				// the loop stops here.
				if (level == null)
				{
					break;
				}

				string field = items[i];
				if (i > 0)
				{
					builder.Append(".");
				}

				// The collection marker goes before the child's name because the segment is a
				// member of one element of this level, not of the collection.
				if (level.IsCollection)
				{
					builder.Append("Item(0).");
				}
				builder.Append(field);
				var options = from x in level.Items where field == x.Name select x;
				// When several children share the name, the first one wins. A name that is not
				// found throws at once instead of returning null.
				if (options.Count() > 0)
				{
					levelOrField = (ISDTStructureItem)options.ElementAt(0);
				}
				else
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTMemberDoesNotContainsInSDTStructure, field, sdtObject.Name));
				}

				lastIndex = i;
			}

			// A path that ends on a level names a group and not a single field, so there is no
			// field path to return.
			if (levelOrField is SDTLevel)
			{
				return null;
			}

			// With "Name.Extra", where Name is a field, the loop breaks at i = 1 and lastIndex
			// stays 0, which is not 1, so the result is null.
			if (lastIndex == items.Length - 1)
			{
				return builder.ToString();
			}

			return null;
		}

		public bool IsSelectedKey()
		{
            return SelectedKey;
		}

		public string GetContextualHelpValue()
		{
            return ContextualHelpValue;
		}

		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
            string controlName = (string) this.GetDesignerFunction("Variable");
            List<string> classes;
            // The root element is cast to WebFormNode. Only the responsive generator takes the
            // per-size ShowIn flags into account when choosing the column classes.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
                classes = WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            // Each class is passed through ToIndentedString, then combined by the helper with a
            // separator that puts a space literal between the classes in the generated expression.
            string columns = " + !\" \" + ".ToIndentedString(classes.Select(x => x.ToIndentedString()).ToArray());

            sb.AppendLine(controlName + ".ColumnHeaderClass = " + columns);
        }


        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string controlName = (string) this.GetDesignerFunction("Variable");

            List<string> classes;
            string columns, columnsCase;

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            else
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            // The Do Case wrapper is only written when a conditional class set exists and holds at
            // least one entry. Otherwise a single plain assignment is written.
            var conditionalClassesFound = this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty();

            if (conditionalClassesFound)
            {
                // This is built before rowClass is added, so the case branches get the base column
                // classes plus their own ThemeClass and never the row class.
                columnsCase = " + !\" \" + ".ToIndentedString(classes.Select(x => x.ToIndentedString()).ToArray());
                sb.AppendLine("Do Case");
                foreach (var conditioanClass in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + conditioanClass.Expression);
                    sb.AppendLine(controlName + ".ColumnClass = " + columnsCase + " + !\" \" + ThemeClass:" + conditioanClass.CssClass);
                }
                sb.AppendLine("Otherwise");
            }

            // The row class goes only into the assignment after Otherwise, or into the single
            // assignment when no conditions exist. An empty or null rowClass leaves the classes as
            // they are.
            if (!string.IsNullOrEmpty(rowClass))
                classes.Add(rowClass);
            columns = " + !\" \" + ".ToIndentedString(classes.Select(x => x.ToIndentedString()).ToArray());

            sb.AppendLine(controlName + ".ColumnClass = " + columns);

            if (conditionalClassesFound)
            {
                // This closes the block opened by "Do Case", so the generated code stays balanced
                // only when both steps use the same flag.
                sb.AppendLine("EndCase");
            }
        }

        public string GetDescriptionTheme()
        {
            // A theme that was never set becomes an empty string, so callers can concatenate the
            // result without a null check.
            if (this.DescriptionTheme == null)
                return string.Empty;

            return this.DescriptionTheme.ToString();
        }

        #region Generator related properties

        public bool ForceGenerateSeparateDescription
        {
            // Both themes are compared by their string forms, so this is true when the node keeps
            // the default description theme.
            get { return (this.DescriptionTheme.ToString().Equals(this.GetDefaultDescriptionThemeValue().ToString())); }
        }

        public bool IsVariableControl
        {
            get { return true; }
        }

        #endregion

        #region Web Panel Controls IDs

        public string GetTableContainerControlName()
        {
            return (string)this.GetDesignerFunction("TableContainer");
        }

        public string GetLabelControlName()
        {
            return (string)this.GetDesignerFunction("Label");
        }

        public string GetLeftTextControlName()
        {
            return (string)this.GetDesignerFunction("LeftText");
        }

        public string GetRightTextControlName()
        {
            return (string)this.GetDesignerFunction("RightText");
        }

        public string GetLeftTextTheme()
        {
            if (this.LeftTextTheme == null)
                return string.Empty;

            return this.LeftTextTheme.ToString();
        }

        public string GetRightTextTheme()
        {
            if (this.RightTextTheme == null)
                return string.Empty;

            return this.RightTextTheme.ToString();
        }

        public string GetContextualHelpImageControlName()
        {
            return (string)this.GetDesignerFunction("ContextHelpImage");
        }
        #endregion

        #region Data

        public SDT SDTObject
        {
            get
			{
                return this.GetSDTFromReference(this.SDT);
			}
        }

        public SDTItem Item
        {
            get
			{
                // The SDT reference and the path are resolved again on every access. DataType and
                // TypeInfo both go through this property.
                return (SDTItem)CommonHelpers.GetSDTItem(this.SDTObject, this.FieldSpecifier);
			}
        }

        public eDBType DataType
        {
            get
			{
                return Item.Type;
			}
        }

        public ITypedObject TypeInfo
        {
            get
			{
                return this.Item;
			}
        }

        public string ValueExpression
        {
            get
            {
                SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
                BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();
                // Outside a grid there is no CurrentItem to read from, so the expression is empty.
                // Inside one it reads the member from the grid's SDT variable, for example
                // "&<gridVar>.CurrentItem.<member>".
                if (baseGridNode != null)
                {
                    return "&" + baseGridNode.GetDesignerFunction("SDTVariable") + ".CurrentItem." + item.GetGeneratedMemberName();
                }

                return string.Empty;
            }
        }

        public string EffectiveVarAttName
        {
            get { return string.Empty; }
        }
        #endregion

        #region Help
        
        public override int GetHelpPageId()
        {
            return -1;
        }

        #endregion

		#region IGetAvailableConditionalColumnClasses Members

		public string[] GetAvailableClasses()
		{
            // The comma-separated setting is split and each entry trimmed, so "a, b" gives ["a",
            // "b"]. An empty setting gives one empty entry.
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableCSSClasses.Split(',').Select(x => x.Trim()).ToArray();
		}

		#endregion

		#region IGridItem Members

		// The explicit implementation gives grid callers the same InternalName the node already
		// has.
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}

		#endregion
    }
}
