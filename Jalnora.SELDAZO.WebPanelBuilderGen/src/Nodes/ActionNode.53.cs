/*
 * Models one action in the web panel designer and turns it into web-form markup. Each property is
 * stored in the base property bag. The designer's resolver attributes call back into
 * GetDefaultValue, IsVisibleProperty, IsValid and GetValues by property name, so defaults,
 * visibility and validity depend on the parent node, on Type and on whether the root form uses the
 * responsive generator. GetWebForm and GetAbstractWebForm each branch first on the parent (combo,
 * grid columns, anything else) and then on Type. The remaining members emit column-class and
 * visibility code, and expose the control or variable name that other code uses to refer to the
 * rendered action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef id "ContainerTable" is the same id that GetTableContainerControlName
	/// resolves, so the container table declared here is the control that method names.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties="InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibilityControlled, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IWebFormAction, IInitialize, INodeGetValues
	{		
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
	
		/// <summary>
		/// The default comes from the "Type" branch of GetDefaultValue, which depends on Parent.
		/// IsValid rejects Button when the parent is a GridColumnsNode.
		/// </summary>
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
		
		/// <summary>
		/// IsVisibleProperty shows this only when the parent is an AttributesNode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		public override bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		
		/// <summary>
		/// The default resolver is keyed to "Type" because GetThemeDefaultValue picks the class
		/// from the current Type. IsValid accepts any value for this property.
		/// </summary>
		[System.ComponentModel.Description("Class")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("Type")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// The default comes from the designer setting ImageActionColumnWidth. Grid rendering
		/// applies a fixed width only when the value is above 0, so 0 leaves the column
		/// auto-resizing.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public uint ImageColumnWidth
		{
			get { return base.GetPropertyValue<uint>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}
		
		/// <summary>
		/// Shown only for actions in an ActionsNode that is not inside a grid. Position covers the
		/// opposite case, so at most one of Region and Position is visible.
		/// </summary>
		[System.ComponentModel.Description("Position")]
		[System.ComponentModel.DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The choices come from GetValues, which lists the regions the form's layout object allows
		/// for actions.
		/// </summary>
		[System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Layout")]
		[BaseDesignerNodeValuesResolver]
		public string Position
		{
			get { return base.GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Copied into the grid column attributes when rendered in a grid, and hidden when the
		/// parent is a combo.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Prompt")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			get { return base.GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The four breakpoint flags default in a chain: ExtraSmall copies Small, Small copies
		/// Medium, Medium copies Large, and Large defaults to true. Setting only ShowInLarge to
		/// false therefore makes all smaller sizes default to false unless they are set explicitly.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		public bool ShowInExtraSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[System.ComponentModel.Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Responsive Design")]		
		public bool ShowInMedium
		{
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[System.ComponentModel.DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default comes from the ShowActionsOnlyIfAvailable setting. HasConditionalVisibility
		/// reads this flag only when the effective row selection is not None.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Grid")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return base.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		/// <summary>
		/// Only "Position" has a value list: each action region of the layout object becomes a
		/// ValuesItem whose value and text are the same string. Any other property name yields an
		/// empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{ 
			if (propertyName == "Position")
			{
                LayoutObject layoutObject = null;
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

                // The responsive generator uses its own layout object, so the list of regions
                // depends on which generator the root web form selects.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Artech_Responsive)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                }
				
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));				
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Returns true when this class supplies the value itself; any property name not handled
		/// here is passed on to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ImageColumnWidth")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
				return true;
			}
			else if (propertyName == "ShowActionOnlyIfAvailable")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
				return true;
			}
			else if (propertyName == "Type")
			{
				// Grid columns default to Text because IsValid rejects Button there and both grid
				// render paths throw for Button.
				if (this.Parent is GridColumnsNode)
				{
					value = ActionTypeEnum.Text;
					return true;
				}

				// Starts from null so the Button fallback below applies both when the parent is
				// not an ActionsNode and when GetDefaultActionType returns null.
				value = null;
				if (this.Parent is ActionsNode)
				{
					value = ((ActionsNode)this.Parent).GetDefaultActionType();
				}
				if (value == null)
				{
					value = ActionTypeEnum.Button;
				}
				return true;
			}
			else if (propertyName == "Tooltip")
			{
				// Only Image actions get a generated tooltip; every other type defaults to an
				// empty string.
				if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
				{
					value = String.Empty;
					return true;
				}
				// Inserts a space wherever a lowercase letter is followed by an uppercase letter,
				// so an InternalName of "DeleteCustomer" gives "Delete Customer".
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			else if (propertyName == "Theme")
			{
				// Returns false only when GetThemeDefaultValue finds no class, which leaves the
				// value to the designer.
				value = GetThemeDefaultValue();
				return value != null;
			}
			else if (propertyName == "ShowInExtraSmall")
			{
                // Each breakpoint reads the next larger one from the same property bag, which
                // forms the cascade that ends at ShowInLarge.
                value = properties.GetPropertyValue<bool>("ShowInSmall");
				return true;
			}
			else if (propertyName == "ShowInSmall")
			{
                value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			}
			else if (propertyName == "ShowInMedium")
			{
                value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Asks a parent ActionsNode for the class its layout defines for the current Type. If
		/// there is no such parent or it returns null, falls back to a fixed class name per Type.
		/// For Button, the fallback depends on whether the root form uses the responsive generator.
		/// A Type outside the three cases returns null.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object classTypeValue = null;

			if (this.Parent is ActionsNode)
			{
				ActionsNode action = this.Parent as ActionsNode;
				switch (this.Type)
				{
					case ActionTypeEnum.Image:
						classTypeValue = action.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						classTypeValue = action.GetLayoutDefinedTextClassValue();
						break;
					case ActionTypeEnum.Button:
						classTypeValue = action.GetLayoutDefinedButtonClassValue();
						break;
				}
			}

			if (classTypeValue != null)
			{
				return classTypeValue;
			}

			switch (this.Type)
			{
				case ActionTypeEnum.Text:
					classTypeValue = new ClassType(this.FormDesignerPart.Model, "Attribute");
					break;
				case ActionTypeEnum.Button:
					if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Artech_Responsive)
					{
						classTypeValue = new ClassType(this.FormDesignerPart.Model, "Button_Standard");
					}
					else
					{
						classTypeValue = new ClassType(this.FormDesignerPart.Model, "LanviRaButton_MainAction");
					}
					break;
				case ActionTypeEnum.Image:
					classTypeValue = new ClassType(this.FormDesignerPart.Model, "Image_Action");
					break;
			}

			return classTypeValue;
		}
		
		/// <summary>
		/// Visibility rules by property name; names not listed here are passed to the base class.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Region":
					// Region and Position test the same parent with opposite grid checks, so they
					// are never visible together.
					return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
				case "Position":
					return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
				case "NoSkip":
					return this.Parent is AttributesNode;
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					return !(this.Parent is ComboNode);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Artech_Responsive;
				case "ShowActionOnlyIfAvailable":
					// True for an action directly in a grid's ActionsNode, or in a combo that sits
					// in such an ActionsNode.
					return (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
						|| (this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode);
				case "ImageColumnWidth":
					// Reads Type from the given property bag and requires a GridColumnsNode
					// parent, because width only matters for image columns.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}
		
		/// <summary>
		/// Theme always passes; Type fails only for Button under grid columns; everything else goes
		/// to the base class.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Theme")
			{
				return true;
			}
			else if (propertyName == "Type")
			{
				if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
				{
					return false;
				}
				return true;
			}
			
			return base.IsValid(propertyName, propertyBag, value);
		}

		/// <summary>
		/// Uses InternalName when it is non-empty, otherwise the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!String.IsNullOrEmpty(this.InternalName))
				{
					return this.InternalName;
				}
				return base.InternalCaption;
			}
		}
		
		/// <summary>
		/// Returns an empty string for combo actions. Under grid columns it emits a grid variable
		/// (Button throws). Otherwise it emits a Button, Image or read-only Variable control. Every
		/// variant binds to the user-defined event when EventType is UserDefined, else to "Enter".
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbHTML = new StringBuilder();			

			if (this.Parent is ComboNode)
			{
				return sbHTML.ToString();
			}

			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridDictionary = new Dictionary<string, object>();
				switch (this.Type)
				{
					case ActionTypeEnum.Image:
						// Width is fixed only for a positive ImageColumnWidth; otherwise no
						// ColAutoResize or ColWidth entry is written.
						if (this.ImageColumnWidth > 0)
						{
							gridDictionary["ColAutoResize"] = false;
							gridDictionary["ColWidth"] = this.ImageColumnWidth;
						}
						gridDictionary["eventGX"] = this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter";
						gridDictionary["ReturnOnClick"] = this.ReturnOnClick;
						if (this.AlternateText != null)
						{
							gridDictionary.Add("alt", this.AlternateText);
						}
						sbHTML.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), String.Empty, true, null, gridDictionary));
						break;
					case ActionTypeEnum.Text:
						gridDictionary["eventGX"] = this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter";
						gridDictionary["ColReadOnly"] = true;
						gridDictionary["ReturnOnClick"] = this.ReturnOnClick;
						sbHTML.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), String.Empty, true, null, gridDictionary));
						break;
					case ActionTypeEnum.Button:
						// Matches IsValid, which already rejects Button under grid columns.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
			}
			else
			{
				string theme;
				Dictionary<string, object> dictionary;
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						theme = this.Theme.ToString();
						dictionary = new Dictionary<string, object>();
						dictionary.Add("title", this.Tooltip);
						sbHTML.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), theme, this.Caption, this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter", dictionary));
						break;
					case ActionTypeEnum.Image:
						theme = this.Theme.ToString();
						string parsedImageDefaultValue = String.Empty;
						// The image key is passed only when the reference resolves to an Image
						// object; otherwise the default value stays an empty string.
						KBObjectReference imageObjectReference = this.Image;
						if (imageObjectReference != null)
						{
							Jalnora.Genexus.Common.Objects.Image image = imageObjectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
							if (image != null)
							{
								parsedImageDefaultValue = image.Key.ToString();
							}
						}

						dictionary = new Dictionary<string, object>();
						if (AlternateText != null)
						{
							dictionary.Add("alt", AlternateText);
						}
						sbHTML.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), theme, parsedImageDefaultValue, this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, dictionary));
						break;
					case ActionTypeEnum.Text:
						// Only the Text path tolerates a null Theme, falling back to an empty
						// class.
						if (this.Theme != null)
						{
							theme = this.Theme.ToString();
						}
						else
						{
							theme = String.Empty;
						}
						dictionary = new Dictionary<string, object>();
						dictionary.Add("eventGX", this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter");
						dictionary.Add("ReadOnly", true);
						dictionary.Add("title", this.Tooltip);
						sbHTML.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), theme, null, dictionary));
						break;
				}
			}
			
			return sbHTML.ToString();
		}

		/// <summary>
		/// Used by GetAbstractWebForm for grid columns. It goes through
		/// WebLayoutHelper.SimpleGridVariable and adds ColumnClass, the responsive column classes
		/// for the four breakpoints joined with single spaces. Only Text also sets ColVisible from
		/// Visible. Button throws, as in GetWebForm.
		/// </summary>
		private string GenerateActionInGrid()
		{
			StringBuilder sbHTML = new StringBuilder();
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			switch (this.Type)
			{
				case ActionTypeEnum.Text:
					dictionary["eventGX"] = this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter";
					dictionary["ColReadOnly"] = true;
					dictionary["ReturnOnClick"] = this.ReturnOnClick;
					dictionary["ColVisible"] = this.Visible;
					dictionary["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					sbHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, dictionary));
					break;
				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0)
					{
						dictionary["ColAutoResize"] = false;
						dictionary["ColWidth"] = this.ImageColumnWidth;
					}
					dictionary["eventGX"] = this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter";
					dictionary["ReturnOnClick"] = this.ReturnOnClick;
					dictionary["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					if (this.AlternateText != null)
					{
						dictionary.Add("alt", this.AlternateText);
					}
					sbHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, dictionary));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sbHTML.ToString();
        }

		/// <summary>
		/// Used by GetAbstractWebForm outside grids and combos. For each Type it appends the
		/// helper's responsive class for the four breakpoint flags to the theme class, separated by
		/// a space. Returns null when Type is none of the three handled values.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			string parsedImageDefaultValue;
			KBObjectReference imageObjectReference;
			Jalnora.Genexus.Common.Objects.Image image;
			Dictionary<string, object> dictionary;
            string theme;

            switch (this.Type)
			{
				case ActionTypeEnum.Text:
					if (this.Theme != null)
					{
						theme = this.Theme.ToString();
					}
					else
					{
						theme = String.Empty;
					}
                    // With a null Theme the result starts with a single space before the
                    // responsive class. A Theme of "Attribute" becomes "Attribute" plus a space
                    // plus that class.
                    theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

					dictionary = new Dictionary<string, object>();
					dictionary.Add("eventGX", this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter");
					dictionary.Add("ReadOnly", true);
					dictionary.Add("title", this.Tooltip);
					// Text actions render with no label.
					dictionary["labelPosition"] = "None";

                    return WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), theme, "", null, dictionary);
				case ActionTypeEnum.Image:
					theme = this.Theme.ToString();
                    theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

					imageObjectReference = this.Image;
					image = null;
					parsedImageDefaultValue = String.Empty;
										
					if (imageObjectReference != null)
					{
						image = imageObjectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					}
					
					if (image != null)
					{
						parsedImageDefaultValue = image.Key.ToString();
					}
					   
					dictionary = new Dictionary<string, object>();
					dictionary.Add("eventGX", this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter");
					dictionary.Add("title", this.Tooltip);
					if (AlternateText != null)
					{
						dictionary.Add("alt", AlternateText);
					}
                   
					return WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), theme, parsedImageDefaultValue, dictionary);
				case ActionTypeEnum.Button:
                    theme = this.Theme.ToString();
                    theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

					dictionary = new Dictionary<string, object>();
					dictionary.Add("title", this.Tooltip);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("ActionControl"), theme, Caption, this.EventType == EventTypeEnum.UserDefined ? this.GetEventNameFromId("Event") : "Enter", dictionary);
			}

			return null;
        }

		/// <summary>
		/// Unlike GetWebForm, which returns an empty string for combo actions, this path throws for
		/// them.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{		
			if (this.Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
            else if (this.Parent is GridColumnsNode)
            {
                return GenerateActionInGrid();
            }
            else
            {
                return GenerateActionOutsideGrid();
            }
		}

		/// <summary>
		/// Writes one generated-code line: &amp;name.ColumnHeaderClass = followed by the class
		/// expression. With the responsive generator and classes c1 and c2 this gives ThemeClass:c1
		/// + !" " + ThemeClass:c2. Otherwise the list stays empty and nothing follows the equals
		/// sign.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string str = "&" + this.GetVariableNameFromId("Action");
			List<string> value = new List<string>();

			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Artech_Responsive)
			{
				value = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			// Each class becomes a ThemeClass:-prefixed operand, joined by a literal space so the
			// generated expression concatenates them.
			string val = String.Join(" + !\" \" + ", value.Select(s => "ThemeClass:" + s).ToArray());

			sb.AppendLine(str + ".ColumnHeaderClass = " + val);
		}
		
		/// <summary>
		/// Builds the same expression as AppendColumnHeaderInitialization but assigns ColumnClass.
		/// A non-empty rowClass is appended last and also gets the ThemeClass: prefix; a null or
		/// empty rowClass is ignored.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string str = "&" + this.GetVariableNameFromId("Action");
			List<string> value = new List<string>();

			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Artech_Responsive)
			{
				value = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			if (!String.IsNullOrEmpty(rowClass))
			{
				value.Add(rowClass);
			}

			string val = String.Join(" + !\" \" + ", value.Select(s => "ThemeClass:" + s).ToArray());

			sb.AppendLine(str + ".ColumnClass = " + val);
		}

		/// <summary>
		/// Image and Button test the control's Visible property; Text tests the &amp;-prefixed
		/// variable. Any other Type throws NotImplementedException naming the action.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Image:
				case ActionTypeEnum.Button:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
			}

			throw new System.NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		public bool HasConditionalVisibility()
		{
			// Because && binds tighter than ||, this is true for a non-null condition with
			// non-empty Data, or whenever security is enabled.
			if (this.Condition != null && !String.IsNullOrEmpty(this.Condition.Data) || this.HasSecurityEnabled)
			{
				return true;
			}

            // With row selection active, the action is conditionally visible only if
            // ShowActionOnlyIfAvailable is set.
            if (this.EffectiveRowSelection() != RowSelectionType_Enum.None)
            {
                return this.ShowActionOnlyIfAvailable;
            }

			return false;
		}

        /// <summary>
        /// Follows the render paths: Button is always a control, Text is always an &amp;-prefixed
        /// variable, and Image is a control except under grid columns, where it is rendered as a
        /// grid variable. Any other Type throws.
        /// </summary>
        internal override string ControlName
        {
            get 
            {
                if (this.Type == ActionTypeEnum.Button)
                {
                    return this.GetControlNameFromId("ActionControl");
                }
                else if (this.Type == ActionTypeEnum.Text)
                {
                    return String.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                else if (this.Type == ActionTypeEnum.Image)
                {
                    if (!(this.Parent is GridColumnsNode))
                    {
                        return this.GetControlNameFromId("ActionControl");
                    }
                    return String.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                else
                {
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
                }
            }
        }
		
        /// <summary>
        /// This is the same id that the render methods pass to GetVariableNameFromId.
        /// </summary>
        internal override string VariableInternalId
        {
            get { return "Action"; }
        }

        public override bool IsComboAction
        {
            get { return this.Parent is ComboNode; }
        }
		
        /// <summary>
        /// Returns the grid when the action is directly in grid columns or in a combo inside grid
        /// columns. Otherwise it looks for an enclosing FreeStyleSection and returns that section's
        /// grid. It returns null when none of these applies.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                {
                    return this.GetParent<BaseGridNode>();
                }
                else if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                {
                    return this.GetParent<BaseGridNode>();
                }

                FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleSection != null)
                {
                    return freeStyleSection.GetParent<BaseGridNode>();
                }
                return null;
            }
        }

		/// <summary>
		/// Uses the same "ContainerTable" id declared by the ControlDef attribute on the class.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}
		
		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19952;
		}
	}
}
