/*
 * Holds the settings of one "Variable" node of a pattern instance, where each stored property
 * keeps its value plus an "is default" flag that every setter clears. LoadFrom fills the fields
 * and the optional link, popOver and controlInfo children from a PatternInstanceElement, and
 * SaveTo writes back only the non-default, non-null values and the children that exist. Child
 * setters point each child's Parent back at this element, and the owning AttributesElement
 * supplies the Instance that BasedOn needs to resolve its stored reference. The CommonVariable
 * overrides expose these values to shared generation code, and two helpers append generated source
 * text for this variable.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;

using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using System.Text;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;


namespace GarmeLin.ValriRex
{
	// ADDITIONAL ELEMENT DATA

	public class VariableElement : CommonVariable, IValriRexInstanceElement
	{
		// PRIVATE VALUES

		protected string m_ElementName;


		// GENERAL PROPERTIES

		// PATTERN INSTANCE ELEMENT ATTRIBUTES

		private string m_Name;
		/// <summary>
		/// Each value field is paired with a flag like this one: true means the value was never
		/// assigned, so SaveAttribute leaves that attribute out of the saved element.
		/// </summary>
		private bool m_IsNameDefault;

		/// <summary>
		/// Cache for the resolved object; m_BasedOnReference is what gets loaded and saved, and
		/// this field is filled from it on first read of BasedOn.
		/// </summary>
		private KBObject m_BasedOn;
		private KBObjectReference m_BasedOnReference;
		/// <summary>
		/// Read in LoadFrom from the "basedOn" key, but used in SaveTo to decide whether
		/// "basedOnReference" is written.
		/// </summary>
		private bool m_IsBasedOnDefault;

		private string m_Description;
		private bool m_IsDescriptionDefault;

		private bool m_Visible;
		private bool m_IsVisibleDefault;

		private bool m_ReadOnly;
		private bool m_IsReadOnlyDefault;

		private string m_InviteMessage;
		private bool m_IsInviteMessageDefault;

		private string m_Tooltip;
		private bool m_IsTooltipDefault;

		private string m_ContextualHelpValue;
		private bool m_IsContextualHelpValueDefault;

		private string m_AlternateText;
		private bool m_IsAlternateTextDefault;

		private string m_Format;
		private bool m_IsFormatDefault;

		private string m_HorizontalAlignment;
		private bool m_IsHorizontalAlignmentDefault;

		private bool m_DatePicker;
		private bool m_IsDatePickerDefault;

		private bool m_DisplayFlat;
		private bool m_IsDisplayFlatDefault;

		private string m_ThemeClass;
		private bool m_IsThemeClassDefault;

		private string m_DescriptionThemeClass;
		private bool m_IsDescriptionThemeClassDefault;

		private bool m_ShowInExtraSmall;
		private bool m_IsShowInExtraSmallDefault;

		private bool m_ShowInSmall;
		private bool m_IsShowInSmallDefault;

		private bool m_ShowInMedium;
		private bool m_IsShowInMediumDefault;

		private bool m_ShowInLarge;
		private bool m_IsShowInLargeDefault;



		/// <summary>
		/// Optional child; null means SaveTo writes no "link" node and GetElement returns null for
		/// a "link" path.
		/// </summary>
		private LinkElement m_Link;



		private PopOverElement m_PopOver;

		private ControlInfoElement m_ControlInfo;


		// CHILD ELEMENTS

		private AttributesElement m_Parent;
		/// <summary>
		/// Copied from the PatternInstanceElement in both LoadFrom and SaveTo, so it reflects the
		/// element last read or written.
		/// </summary>
		private string m_InternalPath;



		/// <summary>
		/// Walks up the Parent chain recursively, starting at item's parent rather than item
		/// itself, and returns the first AttributesInFormSectionElement met; reaching an element
		/// with no parent returns null. Example: item -&gt; group -&gt; section returns section
		/// after two steps.
		/// </summary>
		public AttributesInFormSectionElement FindParent(IK2BInstanceElement item)
		{
			if (item.Parent == null)
				return null;

			if (item.Parent is AttributesInFormSectionElement)
				return item.Parent as AttributesInFormSectionElement;

			return FindParent(item.Parent);
		}

		internal void AppendInitializeContextualHelpImageEventCode(StringBuilder sb)
		{
			// Emits nothing at all unless there is a non-empty help value and the variable is
			// visible; an empty or null help value is treated the same.
			if (!string.IsNullOrEmpty(ContextualHelpValue) && Visible)
			{
				// The lines below are written as one block opened by the [web] marker and enclosed
				// in braces.
				sb.AppendLine("[web]");
				sb.AppendLine("{");
				sb.AppendLine($"{VariableName}.TitleFormat = 3");
				// Description is HTML-encoded when inserted into the generated string. The help value
				// goes through LanviRaEncodeForHtmlAttribute when the generated code runs,
				// because it ends up inside a title="..." attribute.
				sb.AppendLine($"{VariableName}.Title = '<div class=\"LanviRaSection_FloatLeft\">{System.Net.WebUtility.HtmlEncode(Description)}</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({ContextualHelpValue }) + '\"/>'");
				sb.AppendLine("}");
			}
		}

		// CONSTRUCTION/LOAD/SAVE

		public VariableElement()
		{
			// Every field starts from the values set in Initialize, so all default flags are true
			// on a new instance.
			Initialize();
		}

		public VariableElement(string name)
		{
			Initialize();
			// Going through the setter clears the name's default flag, so this name is written by
			// SaveTo.
			this.Name = name;
		}

		/// <summary>
		/// Resets every field and sets every default flag to true; LoadFrom calls it again so
		/// children from an earlier load are dropped before the new ones are read.
		/// </summary>
		public void Initialize()
		{
			// Stays "<Unknown>" until LoadFrom copies the element's own name.
			m_ElementName = "<Unknown>";

			m_Name = "";
			m_IsNameDefault = true;

			m_BasedOn = null;
			m_BasedOnReference = null;
			m_IsBasedOnDefault = true;

			m_Description = "";
			m_IsDescriptionDefault = true;

			m_Visible = true;
			m_IsVisibleDefault = true;

			m_ReadOnly = true;
			m_IsReadOnlyDefault = true;

			m_InviteMessage = "";
			m_IsInviteMessageDefault = true;

			m_Tooltip = "";
			m_IsTooltipDefault = true;

			m_ContextualHelpValue = "";
			m_IsContextualHelpValueDefault = true;

			m_AlternateText = "";
			m_IsAlternateTextDefault = true;

			// Same text as FormatValue.Default, and the alignment below matches
			// HorizontalAlignmentValue.Default.
			m_Format = "<default>";
			m_IsFormatDefault = true;

			m_HorizontalAlignment = "<default>";
			m_IsHorizontalAlignmentDefault = true;

			m_DatePicker = false;
			m_IsDatePickerDefault = true;

			m_DisplayFlat = false;
			m_IsDisplayFlatDefault = true;

			m_ThemeClass = "";
			m_IsThemeClassDefault = true;

			m_DescriptionThemeClass = "";
			m_IsDescriptionThemeClassDefault = true;

			// All four ShowIn flags start true, as do Visible and ReadOnly above.
			m_ShowInExtraSmall = true;
			m_IsShowInExtraSmallDefault = true;

			m_ShowInSmall = true;
			m_IsShowInSmallDefault = true;

			m_ShowInMedium = true;
			m_IsShowInMediumDefault = true;

			m_ShowInLarge = true;
			m_IsShowInLargeDefault = true;

			m_Link = null;

			m_PopOver = null;

			m_ControlInfo = null;
		}




		// INSTANCE

		public ValriRexInstance Instance
		{
			// Requires Parent to be set: with no parent the cast yields null and reading Instance
			// throws NullReferenceException.
			get { return ((IValriRexInstanceElement)Parent).Instance; }
		}

		/// <summary>
		/// Unlike the public Instance, this interface version returns null when there is no parent.
		/// </summary>
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;

		public TData GetInstance<TData>()
			where TData : class
		{
			// Casts through object, so asking for a type ValriRexInstance is not assignable to
			// throws InvalidCastException, while a null Instance comes back as null.
			return (TData)(object)Instance;
		}

		public AttributesElement Parent
		{
			get { return m_Parent; }
			// Only code in this assembly can attach the element to an owner.
			internal set { m_Parent = value; }
		}

		IValriRexInstanceElement IValriRexInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			// Routes the interface call to the typed Clone below.
			return this.Clone();
		}



		// **** REFERENCED PROPERTIES ****
		// Reference properties are those stored as PatternInstanceElement attributes.
		// They stand for a two-way value interchange between the instance object and a PatternInstanceElement attribute.
		// Properties that are not stored as attributes are not proxies to PatternInstanceElement attributes.


		internal string ElementName
		{
			get { return m_ElementName; }
		}


		/// <summary>
		/// All these setters clear the default flag even when the assigned value equals the
		/// default, so setting Description to "" still makes SaveTo write an empty "description"
		/// attribute.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set
			{
                m_Name = value;
				m_IsNameDefault = false;
			}
		}



		// BasedOn

		public KBObject BasedOn
		{
			get
			{
				// Resolution needs the Instance's Model, so it works only once Parent is set;
				// after the first lookup the object is cached and the reference is not read again.
				if (m_BasedOn == null && m_BasedOnReference != null)
				{
					m_BasedOn = m_BasedOnReference.GetKBObject(Instance.Model);
				}

				return m_BasedOn;
			}
			set
			{
				m_BasedOn = value;
				// Keeps the cached object and the saved reference in step; assigning null clears
				// both.
				m_BasedOnReference = (value != null ? new KBObjectReference(value) : null);
				m_IsBasedOnDefault = false;
			}
		}

		public string BasedOnName
		{
			// Null when no BasedOn object is set or resolved.
			get { return BasedOn?.Name; }
		}



		public string Description
		{
			get { return m_Description; }
			set
			{
                m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

		public bool Visible
		{
			get { return m_Visible; }
			set
			{
                m_Visible = value;
				m_IsVisibleDefault = false;
			}
		}

		public bool ReadOnly
		{
			get { return m_ReadOnly; }
			set
			{
                m_ReadOnly = value;
				m_IsReadOnlyDefault = false;
			}
		}

		public string InviteMessage
		{
			get { return m_InviteMessage; }
			set
			{
                m_InviteMessage = value;
				m_IsInviteMessageDefault = false;
			}
		}

		public string Tooltip
		{
			get { return m_Tooltip; }
			set
			{
                m_Tooltip = value;
				m_IsTooltipDefault = false;
			}
		}

		public string ContextualHelpValue
		{
			get { return m_ContextualHelpValue; }
			set
			{
                m_ContextualHelpValue = value;
				m_IsContextualHelpValueDefault = false;
			}
		}

		public string AlternateText
		{
			get { return m_AlternateText; }
			set
			{
                m_AlternateText = value;
				m_IsAlternateTextDefault = false;
			}
		}

		public string Format
		{
			get { return m_Format; }
			set
			{
                m_Format = value;
				m_IsFormatDefault = false;
			}
		}

		public string HorizontalAlignment
		{
			get { return m_HorizontalAlignment; }
			set
			{
                m_HorizontalAlignment = value;
				m_IsHorizontalAlignmentDefault = false;
			}
		}

		public bool DatePicker
		{
			get { return m_DatePicker; }
			set
			{
                m_DatePicker = value;
				m_IsDatePickerDefault = false;
			}
		}

		public bool DisplayFlat
		{
			get { return m_DisplayFlat; }
			set
			{
                m_DisplayFlat = value;
				m_IsDisplayFlatDefault = false;
			}
		}

		public string ThemeClass
		{
			get { return m_ThemeClass; }
			set
			{
                m_ThemeClass = value;
				m_IsThemeClassDefault = false;
			}
		}

		public string DescriptionThemeClass
		{
			get { return m_DescriptionThemeClass; }
			set
			{
                m_DescriptionThemeClass = value;
				m_IsDescriptionThemeClassDefault = false;
			}
		}

		public bool ShowInExtraSmall
		{
			get { return m_ShowInExtraSmall; }
			set
			{
                m_ShowInExtraSmall = value;
				m_IsShowInExtraSmallDefault = false;
			}
		}

		public bool ShowInSmall
		{
			get { return m_ShowInSmall; }
			set
			{
                m_ShowInSmall = value;
				m_IsShowInSmallDefault = false;
			}
		}

		public bool ShowInMedium
		{
			get { return m_ShowInMedium; }
			set
			{
                m_ShowInMedium = value;
				m_IsShowInMediumDefault = false;
			}
		}

		public bool ShowInLarge
		{
			get { return m_ShowInLarge; }
			set
			{
                m_ShowInLarge = value;
				m_IsShowInLargeDefault = false;
			}
		}


		// CHILD ELEMENTS

		public LinkElement Link
		{
			get { return m_Link; }
			set
			{
				m_Link = value;
				if (m_Link!=null)
				{
					m_Link.Parent = this;
				}
			}
		}


		public PopOverElement PopOver
		{
			get { return m_PopOver; }
			set
			{
				m_PopOver = value;
				if (m_PopOver!=null)
				{
					m_PopOver.Parent = this;
				}
			}
		}

		public ControlInfoElement ControlInfo
		{
			get { return m_ControlInfo; }
			set
			{
				m_ControlInfo = value;
				if (m_ControlInfo!=null)
				{
					m_ControlInfo.Parent = this;
				}
			}
		}



		// INTERNAL PROPERTIES

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}


		// LOAD

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
				throw new System.ArgumentNullException("element");
			// Only elements whose Type is "Variable" are accepted; anything else raises a
			// PatternInstanceException before any field changes.
			if (element.Type != "Variable")
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Variable"));

			// Clearing first also resets Link, PopOver and ControlInfo to null, so children
			// missing from this element do not survive a reload.
			Initialize();
			m_ElementName = element.Name;

			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

			// Only the reference is read; m_BasedOn stays null from Initialize, so the object is
			// resolved lazily on the next BasedOn read.
			m_BasedOnReference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
			m_IsBasedOnDefault = element.Attributes.IsPropertyDefault("basedOn");

			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");

			m_Visible = element.Attributes.GetPropertyValue<bool>("visible");
			m_IsVisibleDefault = element.Attributes.IsPropertyDefault("visible");

			m_ReadOnly = element.Attributes.GetPropertyValue<bool>("readOnly");
			m_IsReadOnlyDefault = element.Attributes.IsPropertyDefault("readOnly");

			m_InviteMessage = element.Attributes.GetPropertyValue<string>("inviteMessage");
			m_IsInviteMessageDefault = element.Attributes.IsPropertyDefault("inviteMessage");

			m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
			m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");

			m_ContextualHelpValue = element.Attributes.GetPropertyValue<string>("contextualHelpValue");
			m_IsContextualHelpValueDefault = element.Attributes.IsPropertyDefault("contextualHelpValue");

			m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
			m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");

			m_Format = element.Attributes.GetPropertyValue<string>("format");
			m_IsFormatDefault = element.Attributes.IsPropertyDefault("format");

			m_HorizontalAlignment = element.Attributes.GetPropertyValue<string>("horizontalAlignment");
			m_IsHorizontalAlignmentDefault = element.Attributes.IsPropertyDefault("horizontalAlignment");

			m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
			m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");

			m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
			m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");

			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");

			m_DescriptionThemeClass = element.Attributes.GetPropertyValue<string>("descriptionThemeClass");
			m_IsDescriptionThemeClassDefault = element.Attributes.IsPropertyDefault("descriptionThemeClass");

			m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
			m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");

			m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
			m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");

			m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
			m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");

			m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
			m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");


			// Load child nodes
			foreach (PatternInstanceElement childNode in element.Children)
			{
				// Only the three known child names are loaded; other names are ignored, and a
				// repeated name replaces the earlier child because the setter simply overwrites.
				string name = childNode.Name;
				switch (name)
				{
					case "link":
				{
							LinkElement childItem = new LinkElement();
							childItem.LoadFrom(childNode);
							// Assigning through the property sets the child's Parent to this
							// element.
							Link = childItem;
				}
						break;
					case "popOver":
				{
							PopOverElement childItem = new PopOverElement();
							childItem.LoadFrom(childNode);
							PopOver = childItem;
				}
						break;
					case "controlInfo":
				{
							ControlInfoElement childItem = new ControlInfoElement();
							childItem.LoadFrom(childNode);
							ControlInfo = childItem;
				}
						break;
				}
			}

			// Runs after the children are loaded, as the last step of LoadFrom.
			OnLoadedFrom(element);
		}

		private void OnLoadedFrom(PatternInstanceElement element)
		{
			// The three assignments below run after this call, so their values are the ones left
			// in AutoResize, Width and Height.
			this.LoadPropertiesFromElement(element);

			// Conditional cell classes are cleared on every load.
			this.ConditionalCellClasses = null;

			this.AutoResize = PropertiesDefinition.AutoResizeProperty.Instance.GetValue(element.Attributes);
			this.Width = PropertiesDefinition.WidthProperty.Instance.GetValue(element.Attributes);
			this.Height = PropertiesDefinition.HeightProperty.Instance.GetValue(element.Attributes);
		}

		// SAVE

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new System.ArgumentNullException("element");
			// Saving follows the same type rule as loading: only "Variable" elements.
			if (element.Type != "Variable")
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Variable"));

			// The target element is reset before writing, so attributes and children from an
			// earlier save are not kept.
			element.Initialize();


			// This marker is set silently before the writes and reset silently at the end of
			// SaveTo, so it brackets all the attribute and child writes.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			// The reference is saved, not the resolved object, matching what LoadFrom reads back.
			SaveAttribute(element, "basedOnReference", m_BasedOnReference, m_IsBasedOnDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "visible", m_Visible, m_IsVisibleDefault);
			SaveAttribute(element, "readOnly", m_ReadOnly, m_IsReadOnlyDefault);
			SaveAttribute(element, "inviteMessage", m_InviteMessage, m_IsInviteMessageDefault);
			SaveAttribute(element, "tooltip", m_Tooltip, m_IsTooltipDefault);
			SaveAttribute(element, "contextualHelpValue", m_ContextualHelpValue, m_IsContextualHelpValueDefault);
			SaveAttribute(element, "alternateText", m_AlternateText, m_IsAlternateTextDefault);
			SaveAttribute(element, "format", m_Format, m_IsFormatDefault);
			SaveAttribute(element, "horizontalAlignment", m_HorizontalAlignment, m_IsHorizontalAlignmentDefault);
			SaveAttribute(element, "datePicker", m_DatePicker, m_IsDatePickerDefault);
			SaveAttribute(element, "displayFlat", m_DisplayFlat, m_IsDisplayFlatDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
			SaveAttribute(element, "descriptionThemeClass", m_DescriptionThemeClass, m_IsDescriptionThemeClassDefault);
			SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);

			// Nested nodes
			if (m_Link!=null)
			{
				// Child nodes are created with the same names LoadFrom switches on, so a save
				// followed by a load restores them.
				PatternInstanceElement linkElement = element.Children.AddNewElement("link");
				m_Link.SaveTo(linkElement);
			}
			if (m_PopOver!=null)
			{
				PatternInstanceElement popOverElement = element.Children.AddNewElement("popOver");
				m_PopOver.SaveTo(popOverElement);
			}
			if (m_ControlInfo!=null)
			{
				PatternInstanceElement controlInfoElement = element.Children.AddNewElement("controlInfo");
				m_ControlInfo.SaveTo(controlInfoElement);
			}



			// Refreshed after the element has been written.
			InternalPath = element.InternalPath;



			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes only when the flag says the value was assigned and the value is not null.
		/// Example: Visible never set gives no "visible" attribute; ReadOnly set to true gives one,
		/// since boxed bools are never null.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		// CLONE

		public VariableElement Clone()
		{
			// Copies through the setters, so every default flag in the clone ends up false and a
			// later SaveTo writes all non-null values, even ones that were defaults in the source.
			// Parent, InternalPath, ElementName and the base values set in OnLoadedFrom are not
			// assigned here.
			VariableElement clone = new VariableElement();
			clone.Name = this.Name;
			// Reading BasedOn may resolve the reference through Instance, which needs this
			// element's Parent.
			clone.BasedOn = this.BasedOn;
			clone.Description = this.Description;
			clone.Visible = this.Visible;
			clone.ReadOnly = this.ReadOnly;
			clone.InviteMessage = this.InviteMessage;
			clone.Tooltip = this.Tooltip;
			clone.ContextualHelpValue = this.ContextualHelpValue;
			clone.AlternateText = this.AlternateText;
			clone.Format = this.Format;
			clone.HorizontalAlignment = this.HorizontalAlignment;
			clone.DatePicker = this.DatePicker;
			clone.DisplayFlat = this.DisplayFlat;
			clone.ThemeClass = this.ThemeClass;
			clone.DescriptionThemeClass = this.DescriptionThemeClass;
			clone.ShowInExtraSmall = this.ShowInExtraSmall;
			clone.ShowInSmall = this.ShowInSmall;
			clone.ShowInMedium = this.ShowInMedium;
			clone.ShowInLarge = this.ShowInLarge;
			if (this.Link!=null)
			{
				// Children are copied with their own Clone, and the setter makes the clone their
				// Parent.
				clone.Link = this.Link.Clone();
			}
			if (this.PopOver!=null)
			{
				clone.PopOver = this.PopOver.Clone();
			}
			if (this.ControlInfo!=null)
			{
				clone.ControlInfo = this.ControlInfo.Clone();
			}
			return clone;
		}






		// **** CHILDREN ****


		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			// Interface route to the typed Clone.
			return this.Clone();
		}




		/// <summary>
		/// Consumes the path from the front and changes the caller's list. Example: ["link", "x"]
		/// parses "link", removes it and passes ["x"] to Link.GetElement. An empty path returns
		/// this element.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childrenName;
			int childrenIndex;
			// The parsed index is not used here; only the name picks the child.
			ValriRexInstance.ParseChildPath(path[0], out childrenName, out childrenIndex);

			path.RemoveAt(0);

			switch (childrenName)
			{
				case "link":
					if (Link != null)
						return Link.GetElement(path);
					// A known child that is absent falls through to return null instead of
					// throwing.
					break;
				case "popOver":
					if (PopOver != null)
						return PopOver.GetElement(path);
					break;
				case "controlInfo":
					if (ControlInfo != null)
						return ControlInfo.GetElement(path);
					break;
				// Any other child name raises a PatternInstanceException naming the child and this
				// type.
				default:
					throw new Artech.Packages.Patterns.PatternInstanceException(
						string.Format("Child '{0}' not found in '{1}'.", childrenName, this.GetType()));
			}

			return null;
		}

		// **** MISCELLANEOUS ****

		public override string ToString()
		{
			// With the "{0}" format a null Name prints as an empty string.
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}",
			   this.Name);
		}

		// **** IVariable ****

		public override ITypedObject GetTypeInfo ()
		{
			// Returns TypeInfo as held by the base class.
			return this.TypeInfo;
		}

		public override string GetDescription ()
		{
			return Description;
		}

		public override bool GetVisible ()
		{
			return Visible;
		}

		public override string GetThemeClass ()
		{
			return ThemeClass;
		}

		public override string GetFormat ()
		{
			return Format;
		}

		public override string GetContextualHelpValue ()
		{
			return ContextualHelpValue;
		}

		public override CommonLink GetLink ()
		{
			return Link;
		}

		public override CommonPopOver GetPopOver ()
		{
			return PopOver;
		}

		public override CommonControlInfo GetControlInfo ()
		{
			return ControlInfo;
		}

		public override string GetName ()
		{
			return Name;
		}

		public override KBObject GetBasedOn ()
		{
			return BasedOn;
		}

		public override string GetBasedOnName ()
		{
			return BasedOnName;
		}

		public override bool GetReadOnly ()
		{
			return ReadOnly;
		}

		public override string GetDescriptionThemeClass ()
		{
			return DescriptionThemeClass;
		}

		public override bool GetDatePicker ()
		{
			return DatePicker;
		}

		public override bool GetDisplayFlat ()
		{
			return DisplayFlat;
		}

		/// <summary>
		/// Variables here never offer a prompt.
		/// </summary>
		public override CommonPromptInItem GetPrompt ()
		{
			return null;
		}

		public override string GetTooltip ()
		{
			return Tooltip;
		}

		public override string GetAlternateText ()
		{
			return AlternateText;
		}

		public override string GetInviteMessage ()
		{
			return InviteMessage;
		}

		public override string GetHorizontalAlignment ()
		{
			return HorizontalAlignment;
		}

		public override bool GetShowInExtraSmall ()
		{
			return ShowInExtraSmall;
		}

		public override bool GetShowInSmall ()
		{
			return ShowInSmall;
		}

		public override bool GetShowInMedium ()
		{
			return ShowInMedium;
		}

		public override bool GetShowInLarge ()
		{
			return ShowInLarge;
		}

		/// <summary>
		/// Always reports an empty value.
		/// </summary>
		public override string GetValue()
		{
			return string.Empty;
		}

		/// <summary>
		/// These fixed answers place the variable in web panel grids only, never in reports,
		/// exports or CSV import and export.
		/// </summary>
		public override bool IsUsedInWebPanelGrid()
		{
			return true;
		}

		public override bool IsUsedInReport {
			get {
				return false;
			}
		}

		public override bool IsUsedInExport()
		{
			return false;
		}

		public override bool IsUsedInCSVImportExport()
		{
			return false;
		}

		/// <summary>
		/// Selection-related options are always off for this element.
		/// </summary>
		public override bool GetIsSelectedKey()
		{
			return false;
		}

		public override bool GetHasRunTimeColumnSelection()
		{
			return false;
		}

		public override bool ShouldGenerateRuntimeColumnSelection()
		{
			return false;
		}

		public override bool ShouldBeSelectedByDefault()
		{
			return false;
		}

		internal void AppendAcceptRule(StringBuilder rules)
		{
			// Emits one accept rule per call; for a VariableName of X the line is "accept(X);".
			rules.AppendLine($"accept({VariableName});");
		}

		/// <summary>
		/// Allowed texts for Format; Default is the value Initialize assigns.
		/// </summary>
		public static class FormatValue
		{
			public const string Default = "<default>";
			public const string Text = "Text";
			public const string HTML = "HTML";
			public const string RawHTML = "Raw HTML";
			public const string TextWithMeaningfulSpaces = "Text with meaningful spaces";
		}
		/// <summary>
		/// Allowed texts for HorizontalAlignment; Default is the value Initialize assigns.
		/// </summary>
		public static class HorizontalAlignmentValue
		{
			public const string Default = "<default>";
			public const string Left = "Left";
			public const string Center = "Center";
			public const string Right = "Right";
		}
       
    }
}
