/*
 * Partial members of SDTVariableNode that look up type information and pick default styling for an
 * SDT-based variable. They resolve an SDT item from a property bag or from the node's own SDT and
 * FieldSpecifier values. They check whether a based-on reference points to an image, date or
 * datetime domain or attribute. They choose theme classes from that type, from the control kind
 * and from where the node sits in the designer tree. GenerateWebDescription turns the chosen
 * description and required-symbol themes into text-block markup.
 */
using System;
using System.ComponentModel;
using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using IWin32window = System.Windows.Forms.IWin32Window;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using NamingHelpersClass = Jalnora.SELDAZO.Common.Helpers.NamingHelpers;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, IGridSDTVariableNode, IGridItem, ICustomizableColumn
	{
		#region Methods

		/// <summary>
		/// Resolves the SDT item a property bag points at, using its "SDT" reference and
		/// "FieldSpecifier" string; returns null when either cannot be read.
		/// </summary>
		private Artech.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Artech.Genexus.Common.Objects.SDT sdtObj = GetSDTFromReference(properties.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("SDT"));
			string fieldSpecifier;
			// FieldSpecifier is read only after the SDT resolves, and a null specifier takes the
			// null path the same as a missing SDT.
			if (sdtObj != null && (fieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier")) != null)
			{
				// HierarchicalFind walks the SDT structure by the specifier path, and the cast
				// means the match must be an SDTItem.
				return (Artech.Genexus.Common.Parts.SDT.SDTItem)sdtObj.HierarchicalFind(fieldSpecifier);
			}
			return null;
		}

		/// <summary>
		/// Returns true only when the based-on object is a Domain or Attribute whose base type is
		/// IMAGE; a null reference gives false.
		/// </summary>
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				// If the lookup yields null, both `is` tests below fail, so an unresolved
				// reference falls through to false.
				Artech.Architecture.Common.Objects.KBObject obj = model.Objects.Get(basedOnRef.Get());
				if (obj is Domain && ((Domain)obj).BaseType == eDBType.IMAGE)
				{
					return true;
				}
				else if (obj is Artech.Genexus.Common.Objects.Attribute && ((Artech.Genexus.Common.Objects.Attribute)obj).BaseType == eDBType.IMAGE)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same lookup as IsImageVariable, but accepts either the DATE or the DATETIME base type.
		/// </summary>
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				Artech.Architecture.Common.Objects.KBObject obj = model.Objects.Get(basedOnRef.Get());
				if (obj != null)
				{
					if (obj is Domain && (((Domain)obj).BaseType == eDBType.DATE || ((Domain)obj).BaseType == eDBType.DATETIME))
					{
						return true;
					}
					else if (obj is Artech.Genexus.Common.Objects.Attribute && (((Artech.Genexus.Common.Objects.Attribute)obj).BaseType == eDBType.DATE || ((Artech.Genexus.Common.Objects.Attribute)obj).BaseType == eDBType.DATETIME))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The return type is object because date, datetime and checkbox or boolean items get a
		/// ClassType, while everything else gets the defaultTheme string unchanged.
		/// </summary>
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			// Get sdt item for get his type
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(this.SDT).HierarchicalFind(this.FieldSpecifier);

			// DATE and DATETIME are checked before the control kind, so a date item shown as a
			// checkbox still gets dateTheme.
			if (sdtItem.BaseType == eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}
			else if (sdtItem.BaseType == eDBType.DATETIME)
			{
				return new ClassType(model, dateTimeTheme);
			}
			else if (this.IsControlInfo(LanviRaControlType_Enum.CheckBox) || this.IsControlInfo(LanviRaControlType_Enum.Boolean))
			{
				return new ClassType(model, checkBoxTheme);
			}

			return defaultTheme;
		}

		/// <summary>
		/// Picks the description label class from the panel type and the node's position, in this
		/// order: web panel, inside filters, grid or multiple-selection attributes, then any other
		/// attributes section.
		/// </summary>
		private ClassType GetDefaultDescriptionThemeValue()
		{
			WebFormNode webForm = this.Instance.Root as WebFormNode;
			if (webForm.PanelType == WebFormGenerators_Enum.WebPanelGenerator)
			{
				return new ClassType(this.GetModel(), "Label");
			}
			else if (this.IsInsideParentType<FiltersNode>())
			{
				// The "_Block" suffix is added whenever DescriptionLayout contains "Top"; for
				// example, "Top" gives "TextBlock_FilterDesc_Block" and "Left" gives
				// "TextBlock_FilterDesc".
				return new ClassType(this.GetModel(), String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout.Contains("Top") ? "_Block" : ""));
			}
			else
			{
				AttributesNode parent = this.GetParent<AttributesNode>();
				// Only the attributes node's direct parent is tested, so grids nested further up
				// do not select the BoxTitle class.
				if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
				{
					return new ClassType(this.GetModel(), String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout.Contains("Top") ? "_Block" : ""));
				}
				else
				{
					return new ClassType(this.GetModel(), String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout.Contains("Top") ? "_Block" : ""));
				}
			}
		}
		#endregion

		#region Properties

		public string GenerateWebDescription
		{
			get
			{
				// The description text block gets its name from the "TextBlock_var_{InternalName}"
				// template. A second "TextBlock_var_Required_<InternalName>" block with the
				// required symbol is appended only when the node is editable and Required. A null
				// theme becomes an empty class name.
				return Artech.Genexus.Common.Helpers.WebForm.TextBlock(NamingHelpersClass.ReplaceInternalName("TextBlock_var_{InternalName}", this.InternalName), this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty, this.Description)
					+ (!this.Readonly && this.Required ? Artech.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_var_Required_{0}", this.InternalName), this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty, this.RequiredSymbol) : string.Empty);
			}
		}
        #endregion
    }
}
