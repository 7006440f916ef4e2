/*
 * Builds a designer node for a single structured-type field that appears as a variable control,
 * mainly as a grid column. The class attributes declare the node's controls and variables by key,
 * with name templates that embed {InternalName}. Most methods write generated procedural source
 * text into a StringBuilder: context-help list items, column header classes and conditional cell
 * classes. Control-type checks read a child ControlInfoNode first. When there is none, they fall
 * back to the attribute or domain that the field's structure item is based on.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Artech.Architecture.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef is the key later passed to GetControlName, such as
	// "Variable", "Label", "TableContainer", "LeftText", "RightText" and "ContextHelpImage".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.IsVariableControl, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.IsVariableControl, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.IsVariableControl, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Constant, ControlVisibilityType_Enum.IsVariableControl, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.IsVariableControl, "GridKey_{InternalName}", true)]


	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue , IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		#region Override Methods

		// Emits statements that create a context-help list item, bind it to the Variable control's
		// internal name, set its Html and add it to the form's help list. The item and list
		// variable names come from the root web form.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webForm=Instance.Root as WebFormNode;
			string name=webForm.GetVariableName("ContextualHelpControlsListItem");
			sb.AppendLine("&"+name+" = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine(string.Concat(new string[]{"&",name,".AttachedControl = ",GetControlName("Variable"),".InternalName"}));
			// A Position line is written only for dynamic controls or image controls. For every
			// other control type, no Position assignment appears in the output.
			if(IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Image))
			{
				sb.AppendLine("&"+name+".Position = \"up\"");
			}
			// ContextualHelpValue is concatenated as raw text, so it must already be a valid
			// expression in the generated language.
			sb.AppendLine("&"+name+".Html = "+ContextualHelpValue);
			sb.AppendLine(string.Concat(new string[]{"&",webForm.GetVariableName("ContextualHelpControlsList"),".Add(&",name,")"}));
		}
		// True for dynamic combo boxes and lists. An edit control counts only when its input type
		// is Descriptions, and any other control type is false.
		internal bool IsDynamicControlInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if(IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
				{
					return true;
				}
				if(IsControlInfo(LanviRaControlType_Enum.List))
				{
					return true;
				}
				if(!IsControlInfo(LanviRaControlType_Enum.Edit))
				{
					return false;
				}
				// A child ControlInfoNode overrides the field's own definition, matching the
				// precedence used in IsControlInfo.
				ControlInfoNode controlInfo=base.GetChildByType<ControlInfoNode>();
				if(controlInfo!=null)
				{
					return controlInfo.InputType==Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				}
				// This point is reached only when IsControlInfo(Edit) was true without a
				// ControlInfoNode, which required item.BasedOn to be non-null.
				SDTItem item=SDTHelper.GetSDTItem(GetSDTFromReference(SDT),FieldSpecifier);
				return KBObject.Get(Instance.Model,item.BasedOn.ObjKey).GetPropertyValue<int>("InputType")==(int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
			}
		}
		
		// Compares the requested type with the child ControlInfoNode's type, or else with the
		// ControlType property of the based-on attribute or domain. The enum is compared as an
		// int.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfo=base.GetChildByType<ControlInfoNode>();
			if(controlInfo!=null)
			{
				return controlInfo.ControlType==controlType;
			}
			SDTItem item=SDTHelper.GetSDTItem(GetSDTFromReference(SDT),FieldSpecifier);
			if(item.BasedOn!=null)
			{
				KBObject itemObject=KBObject.Get(Instance.Model,item.BasedOn.ObjKey);
				if(itemObject is Jalnora.Genexus.Common.Objects.Attribute)
				{
					return (itemObject as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType")==((int)controlType);
				}
				
				if(itemObject is Domain)
				{
					return (itemObject as Domain).GetPropertyValue<int>("ControlType")==((int)controlType);
				}
			}
			// Returns false when the field has no BasedOn, or when that object is neither an
			// Attribute nor a Domain.
			return false;
		}

		// Walks the dotted FieldSpecifier down the structure tree and builds an access path,
		// inserting "Item(0)." whenever the current level is a collection. For "Orders.Total"
		// under a non-collection root, where Orders is a collection, it yields
		// "Orders.Item(0).Total".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			// A null specifier yields null before the structure is loaded.
			if(FieldSpecifier==null)
			{
				return null;
			}
			string[] splitArray=FieldSpecifier.Split(new char[]{'.'});
			SDT sdt=GetSDTFromReference(SDT);
			StringBuilder stringBuilder=new StringBuilder();
			SDTStructurePart structurePart=sdt.Parts.Get<SDTStructurePart>();
			ISDTStructureItem item=structurePart.Root;
			int lastIndex=0;
			// The loop stops early if a leaf item is reached before every segment has been
			// consumed.
			for(int i=0; i<splitArray.Length && item is SDTLevel;i++)
			{
				SDTLevel sdtLevel=(SDTLevel)item;
				string field=splitArray[i];
				if(i>0)
				{
					stringBuilder.Append("."); 
				}
				if(sdtLevel.IsCollection)
				{
					stringBuilder.Append("Item(0)."+field);
				}
				else
				{
					stringBuilder.Append(field);
				}
				// If several children share the name, the first one is used.
				var foundItem=System.Linq.Enumerable.Where<IStructureItem>(sdtLevel.Items, structureItem => structureItem.Name==field);
				if(System.Linq.Enumerable.Count<IStructureItem>(foundItem)>0)
				{
					item=(ISDTStructureItem)(System.Linq.Enumerable.ElementAt<IStructureItem>(foundItem,0));
				}
				else
				{
					// An unknown segment aborts with a designer exception naming the segment and
					// the type, rather than returning null.
					throw new WebPanelDesignerException(string.Format(Messages.SDTFieldNotFound,field,sdt.Name));
				}
				lastIndex=i;
			}
			// A path that ends on a level rather than a leaf field yields null.
			if(item is SDTLevel)
			{
				return null;
			}
			// Succeeds only when the last segment was consumed. Fewer iterations mean the walk hit
			// a leaf too early.
			if(lastIndex==splitArray.Length - 1)
			{
				return stringBuilder.ToString();
			}
			return null;
		}
	

		#endregion

		#region Override IWebFormGenerator methods
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}
		
		// Emits one assignment of the Variable control's ColumnHeaderClass. The GX generator gets
		// fixed HTML column classes; otherwise responsive classes depend on whether this is the
		// grid's first column and on the per-size visibility flags.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string control;
			List<string> bsClass;
			if(UseBWC(Instance.Root as WebFormNode) == WebFormGenerators_Enum.GX)
			{
				bsClass=WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				// Requires a GridNode ancestor for the first-column check.
				bsClass=WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().IsFirstColumn(this),false,ShowInExtraSmall,ShowInSmall,ShowInMedium,ShowInLarge);
			} 
			control=GetControlName("Variable");
			// The separator is emitted literally, so classes ["a","b"] become the expression a +
			// !" " + b, joined with a space at run time.
			string classStr=string.Join(" + !\" \" + ",System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<string,string>(bsClass,o => o)));
			sb.AppendLine(control+".ColumnHeaderClass = "+classStr);
		}
		
		// Emits the ColumnClass assignment for the Variable control, wrapped in a Do Case block
		// when conditional theme classes exist.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string control;
			List<string> bsClass;
			if(UseBWC(Instance.Root as WebFormNode) == WebFormGenerators_Enum.GX)
			{
				bsClass=WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				bsClass=WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().IsFirstColumn(this),false,ShowInExtraSmall,ShowInSmall,ShowInMedium,ShowInLarge);
			} 
                   
			control=GetControlName("Variable");

			// The base classes are captured before rowClass is added, so conditional cases never
			// include the row class.
			string initialClassesString=string.Join(" + !\" \" + ",System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<string,string>(bsClass,o => o)));

			if(!string.IsNullOrEmpty(rowClass))
			{
				// A null or empty rowClass is not appended.
				bsClass.Add(rowClass);				
			}
			string classStr=string.Join(" + !\" \" + ",System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<string,string>(bsClass,o => o)));

			if(ConditionalCellClasses!=null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(ConditionalCellClasses.ConditionalClasses))
			{
				sb.AppendLine("Do Case");
				foreach(ConditionalThemeClass themeClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case "+themeClass.Condition);
					// Each matching case uses the base classes plus the theme class, replacing the
					// row class rather than adding to it.
					sb.AppendLine(string.Concat(new string[]{control,".ColumnClass = ",initialClassesString, " + !\" \" + ThemeClass:",themeClass.ThemeClassName}));
				}
				sb.AppendLine("Otherwise");
				// Only the Otherwise branch carries the row class.
				sb.AppendLine(control+".ColumnClass = "+classStr);
				sb.AppendLine("EndCase");
				// Returning here avoids emitting a second, unconditional assignment after EndCase.
				return;
			}

			sb.AppendLine(control+".ColumnClass = "+classStr);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		#endregion

		#region IAbstractWebFormGenerator members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A null theme reads as an empty string, which ForceGenerateSeparateDescription then
			// compares as text.
			if(DescriptionTheme==null)
			{
				return string.Empty;
			}
			else
			{
				return DescriptionTheme.ToString();
			}
		}

		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// True when the description theme equals its default value, compared as strings.
				// DescriptionTheme is read through GetDescriptionTheme, so null reads as empty.
				return (GetDescriptionTheme())==(GetDefaultDescriptionThemeValue().ToString());
			}
		}

		#endregion

		#region IVariablesGenerator members

		// Every instance of this node reports itself as a variable control.
		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		#endregion

		#region IGridItem members

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return GetControlName("TableContainer") ;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetControlName("Label") ;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return GetControlName("LeftText") ;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return GetControlName("RightText") ;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			return LeftTextTheme.ToString() ;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return RightTextTheme.ToString() ;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return GetControlName("ContextHelpImage") ;
		}

		#endregion

		#region IGridSDTVariableNode members

		// The referenced type is resolved again on each read, with no caching in this code.
		public Jalnora.Genexus.Common.Objects.SDT SDTObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetSDTFromReference(SDT);
			}
		}

		// Looked up from SDTObject and FieldSpecifier on every access, so DataType and TypeInfo
		// each repeat both lookups.
		public SDTItem Item
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SDTHelper.GetSDTItem(SDTObject,FieldSpecifier);
			}
		}

		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Item.Type ;
			}
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Item;
			}
		}

		#endregion

	}
}
