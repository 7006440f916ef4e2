/*
 * Models one action on a transaction form: it renders either an image or a button that fires an
 * event derived from its name. Its values are read from and written back to the attributes of a
 * PatternInstanceElement. Each value travels with a flag that records whether it still holds its
 * default, and only non-default values get saved. HtmlValue produces web form output and
 * AbstractLayoutValue produces abstract layout markup; both take the image path whenever Image
 * resolves to non-null, and the button path otherwise. Many of the item interface members return
 * fixed empty or neutral answers, because an action has no label, description, format or link.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common.Helpers;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;

namespace GarmeLin.ValriRex
{
	/// <summary>
	/// State lives in pairs of value fields and "is default" flags. Every public setter clears the
	/// matching flag, while Initialize and LoadFrom set the flags directly.
	/// </summary>
	public class TrnFormActionElement : GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem, GarmeLin.SELDAZO.Common.Item.IBaseItem, GarmeLin.SELDAZO.Common.ILayoutGenerator, IValriRexInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
		/// <summary>
		/// The itemInForm argument plays no part; the output depends only on this action's own
		/// values.
		/// </summary>
		public string ToHtml(GarmeLin.SELDAZO.Common.Helpers.Form.ItemInForm itemInForm)
		{
			return HtmlValue(new Dictionary<string, object>());
		}
		
		public string ToAbstractLayout(GarmeLin.SELDAZO.Common.Helpers.Form.ItemInForm itemInForm)
		{
			return AbstractLayoutValue(new Dictionary<string, object>());
		}
		
		/// <summary>
		/// For example, Name "Save" yields "Action: Save".
		/// </summary>
		public string GetResponsiveSizesDescription(Artech.Architecture.Common.Objects.KBModel model)
		{
			return "Action: " + Name;
		}
		
		/// <summary>
		/// The event argument is the event name wrapped in single quotes, so Name "Save" passes
		/// "'DoSave'". In the image branch the tooltip goes in as its own argument and "alt" is
		/// added only when AlternateText is non-empty. In the button branch "title" is added only
		/// when Tooltip is non-empty.
		/// </summary>
		public string HtmlValue(Dictionary<string, object> properties)
		{
			// Reading Image can resolve the stored reference through Instance.Model, which needs
			// Parent to be set.
			if (Image != null)
			{
				Dictionary<string, object> propertiesImage = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(AlternateText))
				{
					propertiesImage.Add("alt", AlternateText);
				}
				
				return WebForm.Image(Name, ImageClass, ImageName, "'" + GetEventName() +"'", Tooltip, propertiesImage);
			}
			else
			{
				Dictionary<string, object> propertiesButton = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(Tooltip))
				{
					propertiesButton["title"] = Tooltip;
				}
				
				return WebForm.Button(Name, ButtonClass, Caption, "'" + GetEventName() +"'", propertiesButton);
			}
		}
		
		/// <summary>
		/// With Left positioning the control is wrapped in a one-row, one-cell table named from
		/// GetActionContainerTableControlName. Any other position emits the bare control. The
		/// closing tags sit under the same condition as the opening ones, which keeps the markup
		/// balanced.
		/// </summary>
		public string AbstractLayoutValue(Dictionary<string, object> properties)
		{
			StringBuilder sb = new StringBuilder();			
			
			if (ElementRelativePosition == ElementRelativePositionEnum.Left)
			{
				//in this case the actions have to be displayed next to the textblock/field, for that reason we create a table.
				sb.Append(WebLayoutHelper.BeginTable(GetActionContainerTableControlName(), ""));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}
			
			AppendActionControlDefinition(sb);
			
			if (ElementRelativePosition == ElementRelativePositionEnum.Left)
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			
			return sb.ToString();
		}

		/// <summary>
		/// This differs from HtmlValue in three ways. "title" is always set, even to an empty
		/// tooltip. For an image the event travels in the "eventGX" entry. The image is identified
		/// by its KB object key rather than by its name.
		/// </summary>
		private void AppendActionControlDefinition(StringBuilder sb)
		{
			Dictionary<string, object> propertiesDic = new Dictionary<string, object>();
			propertiesDic["title"] = Tooltip; //ToolTip in case of a button or a image, is set with the "title" attribute
			
			if (Image != null)
			{
				propertiesDic["eventGX"] = "'" + GetEventName() +"'";
				if (!string.IsNullOrEmpty(AlternateText))
				{
					propertiesDic.Add("alt", AlternateText);
				}
				sb.Append(WebLayoutHelper.Image(Name, ImageClass, Image.Key.ToString(), propertiesDic));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(Name, ButtonClass, Caption, "'" + GetEventName() +"'", propertiesDic));
			}
		}

		/// <summary>
		/// For example, Name "Save" gives "ActionContainerTable_Save".
		/// </summary>
		private string GetActionContainerTableControlName()
		{
			return "ActionContainerTable_" + Name;
		}
		
		public bool ForceGenerateSeparateDescription()
		{
			return false;
		}

		/// <summary>
		/// For example, Name "Save" gives "DoSave". The render methods quote this value, and
		/// GetSubroutineName builds on it.
		/// </summary>
		public string GetEventName()
		{
			return "Do" + Name;
		}

		/// <summary>
		/// For example, Name "Save" gives "U_DoSave".
		/// </summary>
		public string GetSubroutineName()
		{
			return "U_" + GetEventName();
		}

		/// <summary>
		/// Always renders a button, even when Image is set, and adds no tooltip or alt text.
		/// </summary>
		public string AbstractLayoutVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			return WebLayoutHelper.Button(Name, ButtonClass, Caption, "'" + GetEventName() +"'");
		}

		/// <summary>
		/// Same as AbstractLayoutVariableValue, but as web form HTML: always a button, with no
		/// tooltip.
		/// </summary>
		public string HtmlVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			return WebForm.Button(Name, ButtonClass, Caption, "'" + GetEventName() +"'");
		}

		public string HtmlDescription(Dictionary<string, object> properties)
		{
			return string.Empty;
		}
		
		public string GetLeftText()
		{
			return string.Empty;
		}

		public string GetTooltip()
		{
			return Tooltip;
		}

		public string GetAlternateText()
		{
			return AlternateText;
		}

		public string GetRightText()
		{
			return string.Empty;
		}

		public string GetId()
		{
			return Name;
		}

		public string GetBaseItemName()
		{
			return Name;
		}

		public Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum GetElementRelativePosition()
		{
			return ElementRelativePosition;
		}

		public ITypedObject GetTypeInfo()
		{
			return null;
		}

		public string GetDescription()
		{
			return string.Empty;
		}

		public bool GetVisible()
		{
			return true;
		}

		/// <summary>
		/// Buttons take ButtonClass. Image actions return empty here, because their class,
		/// ImageClass, is passed straight to the image renderers.
		/// </summary>
		public string GetThemeClass()
		{
			if (Image == null)
			{
				return ButtonClass;
			}
			
			return string.Empty;
		}

		public string GetFormat()
		{
			return string.Empty;
		}
		
		public string GetContextualHelpValue()
		{
			return string.Empty;
		}

		public CommonLink GetLink()
		{
			return null;
		}

		public bool GetIsVariable()
		{
			return false;
		}

		public void ItemStartCode(StringBuilder sb)
		{
			
		}

		public CommonControlInfo GetControlInfo()
		{
			return null;
		}

		public DescriptionLayoutValue DescriptionLayout()
		{
			return DescriptionLayoutValue.NoDescriptionLayout;
		}
		
		public bool IsRequired()
		{
			return false;
		}
		
		public string GetDescriptionTheme()
		{
			return string.Empty;
		}
		
		/// <summary>
		/// Required by IBaseItem: a form action stands in a form section, never as a grid column (as
		/// LevelGridElement's text block answers).
		/// </summary>
		public string GetGridColumnControlName(bool shouldGenerateGridWithoutBaseTable)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// For example, Name "Save" gives "TableActionSaveContainer".
		/// </summary>
		public string GetTableContainerControlName()
		{			
			return "TableAction" + Name + "Container"; 
		}
		
		public string GetLabelControlName()
		{
			return string.Empty;
		}

		public string GetLeftTextControlName()
		{
			return string.Empty;
		}

		public string GetLeftTextTheme()
		{
			return string.Empty;
		}

		public string GetRightTextControlName()
		{
			return string.Empty;
		}

		public string GetRightTextTheme()
		{
			return string.Empty;
		}

		public string GetContextualHelpImageControlName()
		{
			return string.Empty;
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		#region Private Members
		
		/// <summary>
		/// Holds the pattern element's own name, copied on LoadFrom. "&lt;Unknown&gt;" means the
		/// action was never loaded from an element.
		/// </summary>
		protected string m_ElementName;
		/// <summary>
		/// From here on, each value field has an m_Is...Default partner. SaveTo writes a value only
		/// when its partner is false.
		/// </summary>
		private string m_Name;
		private bool m_IsNameDefault;
		private string m_Caption;
		private bool m_IsCaptionDefault;
		private string m_Tooltip;
		private bool m_IsTooltipDefault;
		/// <summary>
		/// m_Image is a lazily filled cache. m_ImageReference is what gets persisted, and the Image
		/// setter keeps the two in step.
		/// </summary>
		private Image m_Image;
		private KBObjectReference m_ImageReference;
		private bool m_IsImageDefault;
		private string m_AlternateText;
		private bool m_IsAlternateTextDefault;
		private bool m_Confirm;
		private bool m_IsConfirmDefault;
		private string m_ConfirmMessage;
		private bool m_IsConfirmMessageDefault;
		private string m_ImageClass;
		private bool m_IsImageClassDefault;
		private string m_ButtonClass;
		private bool m_IsButtonClassDefault;
		private bool m_ShowInExtraSmall;
		private bool m_IsShowInExtraSmallDefault;
		private bool m_ShowInSmall;
		private bool m_IsShowInSmallDefault;
		private bool m_ShowInMedium;
		private bool m_IsShowInMediumDefault;
		private bool m_ShowInLarge;
		private bool m_IsShowInLargeDefault;
		#endregion
		#region Superclass Methods
		/// <summary>
		/// Set only from inside the assembly. Both Instance properties and image resolution depend
		/// on it.
		/// </summary>
		private IValriRexInstanceElement m_Parent;
		private string m_InternalPath;

		public TrnFormActionElement() { Initialize(); }
		/// <summary>
		/// Assigning through the Name setter marks the name as non-default, so SaveTo will persist
		/// it.
		/// </summary>
		public TrnFormActionElement(string name) { Initialize(); Name = name; }
		#endregion

		#region Publics Methods
		/// <summary>
		/// Resets every value to its default and sets every flag to default; the four show-in flags
		/// start as true. Parent, InternalPath and ElementRelativePosition are left untouched.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_Caption = "";
			m_IsCaptionDefault = true;
			m_Tooltip = "";
			m_IsTooltipDefault = true;
			m_Image = null;
			m_ImageReference = null;
			m_IsImageDefault = true;
			m_AlternateText = "";
			m_IsAlternateTextDefault = true;
			m_Confirm = false;
			m_IsConfirmDefault = true;
			m_ConfirmMessage = "";
			m_IsConfirmMessageDefault = true;
			m_ImageClass = "";
			m_IsImageClassDefault = true;
			m_ButtonClass = "";
			m_IsButtonClassDefault = true;
			m_ShowInExtraSmall = true;
			m_IsShowInExtraSmallDefault = true;
			m_ShowInSmall = true;
			m_IsShowInSmallDefault = true;
			m_ShowInMedium = true;
			m_IsShowInMediumDefault = true;
			m_ShowInLarge = true;
			m_IsShowInLargeDefault = true;
		}
		/// <summary>
		/// Throws NullReferenceException while Parent is null, whereas the explicit
		/// IK2BInstanceElement version below returns null in that case.
		/// </summary>
		public ValriRexInstance Instance { get { return Parent.Instance; } }
		IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance; } }
		/// <summary>
		/// Casts through object, so it throws InvalidCastException when the instance is not a
		/// TData.
		/// </summary>
		public TData GetInstance<TData>() where TData : class { return (TData)(object)Instance; }
		
		public IValriRexInstanceElement Parent
		{ 
			get { return m_Parent; } 
			internal set { m_Parent = value; }
		}
		IValriRexInstanceElement IValriRexInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Clone() { return Clone(); }
		internal string ElementName { get { return m_ElementName; } }
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; m_IsNameDefault = false; }
		}
		public string Caption
		{
			get { return m_Caption; }
			set { m_Caption = value; m_IsCaptionDefault = false; }
		}
		public string Tooltip
		{
			get { return m_Tooltip; }
			set { m_Tooltip = value; m_IsTooltipDefault = false; }
		}
		public Image Image
		{
			get
			{
				// The reference is resolved only on first read and then cached. Later reads return
				// the cached object until the setter replaces it.
				if (m_Image == null && m_ImageReference != null)
					m_Image = (Image)m_ImageReference.GetKBObject(Instance.Model);
				return m_Image;
			}
			set
			{
				m_Image = value;
				// Setting null clears both the cache and the reference, but still marks the image
				// as non-default. Because SaveAttribute skips nulls, nothing gets written for it.
				m_ImageReference = (m_Image != null) ? new KBObjectReference(m_Image) : null;
				m_IsImageDefault = false;
			}
		}
		/// <summary>
		/// Null when there is no image, and like Image it may trigger reference resolution.
		/// </summary>
		public string ImageName 
		{ 
			get 
			{ 
				return (this.Image != null) ? this.Image.Name : null;
			}
		}
		public string AlternateText
		{
			get { return m_AlternateText; }
			set { m_AlternateText = value; m_IsAlternateTextDefault = false; }
		}
		public bool Confirm
		{
			get { return m_Confirm; }
			set { m_Confirm = value; m_IsConfirmDefault = false; }
		}
		public string ConfirmMessage
		{
			get { return m_ConfirmMessage; }
			set { m_ConfirmMessage = value; m_IsConfirmMessageDefault = false; }
		}
		public string ImageClass
		{
			get { return m_ImageClass; }
			set { m_ImageClass = value; m_IsImageClassDefault = false; }
		}
		public string ButtonClass
		{
			get { return m_ButtonClass; }
			set { m_ButtonClass = value; m_IsButtonClassDefault = false; }
		}
		public bool ShowInExtraSmall
		{
			get { return m_ShowInExtraSmall; }
			set { m_ShowInExtraSmall = value; m_IsShowInExtraSmallDefault = false; }
		}
		public bool ShowInSmall
		{
			get { return m_ShowInSmall; }
			set { m_ShowInSmall = value; m_IsShowInSmallDefault = false; }
		}
		public bool ShowInMedium
		{
			get { return m_ShowInMedium; }
			set { m_ShowInMedium = value; m_IsShowInMediumDefault = false; }
		}
		public bool ShowInLarge
		{
			get { return m_ShowInLarge; }
			set { m_ShowInLarge = value; m_IsShowInLargeDefault = false; }
		}

    public string InternalPath
		{
			get { return m_InternalPath; }
      internal set { m_InternalPath = value; }
		}

    /// <summary>
    /// Accepts only elements of type "TrnFormAction". It calls Initialize first so that no earlier
    /// state leaks through. It then copies each attribute together with the attribute's own default
    /// status, and finally derives ElementRelativePosition.
    /// </summary>
    internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
      this.InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "TrnFormAction")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TrnFormAction"));
			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_Caption = element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
			m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
			m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");
			// The value is read from "imageReference", while its default flag is read from the
			// "image" property. The Image object itself is resolved later, on first access.
			m_ImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("imageReference");
			m_IsImageDefault = element.Attributes.IsPropertyDefault("image");
			m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
			m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");
			m_Confirm = element.Attributes.GetPropertyValue<bool>("confirm");
			m_IsConfirmDefault = element.Attributes.IsPropertyDefault("confirm");
			m_ConfirmMessage = element.Attributes.GetPropertyValue<string>("confirmMessage");
			m_IsConfirmMessageDefault = element.Attributes.IsPropertyDefault("confirmMessage");
			m_ImageClass = element.Attributes.GetPropertyValue<string>("imageClass");
			m_IsImageClassDefault = element.Attributes.IsPropertyDefault("imageClass");
			m_ButtonClass = element.Attributes.GetPropertyValue<string>("buttonClass");
			m_IsButtonClassDefault = element.Attributes.IsPropertyDefault("buttonClass");
			m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
			m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");
			m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
			m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");
			m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
			m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");
			m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
			m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");
			OnLoadedFrom(element);
		}

		/// <summary>
		/// ElementRelativePosition has no field/flag pair. It is derived here from the element's
		/// attributes and is not written by SaveTo.
		/// </summary>
		private void OnLoadedFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{ 
			ElementRelativePosition = ElementRelativePositionProperty.Instance.GetValue(element.Attributes);
		}
		public ElementRelativePositionEnum ElementRelativePosition { get; private set; }
		
		/// <summary>
		/// The element is cleared first, so any attribute whose value is still default or null is
		/// simply absent afterwards.
		/// </summary>
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "TrnFormAction")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TrnFormAction"));
			element.Initialize();
			// The serializing marker is set before the writes and reset after them, so it brackets
			// the whole batch of attribute updates.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
			SaveAttribute(element, "tooltip", m_Tooltip, m_IsTooltipDefault);
			SaveAttribute(element, "imageReference", m_ImageReference, m_IsImageDefault);
			SaveAttribute(element, "alternateText", m_AlternateText, m_IsAlternateTextDefault);
			SaveAttribute(element, "confirm", m_Confirm, m_IsConfirmDefault);
			SaveAttribute(element, "confirmMessage", m_ConfirmMessage, m_IsConfirmMessageDefault);
			SaveAttribute(element, "imageClass", m_ImageClass, m_IsImageClassDefault);
			SaveAttribute(element, "buttonClass", m_ButtonClass, m_IsButtonClassDefault);
			SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);
      // The path is read back only after the writes, so it reflects the element as saved.
      this.InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		/// <summary>
		/// Writes only explicitly set, non-null values. For example, an action whose Caption was
		/// never assigned leaves "caption" unset on the element.
		/// </summary>
		private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		/// <summary>
		/// Every value is copied through the public setters, so each copied property is marked
		/// non-default in the clone. The clone has no Parent, and its ElementRelativePosition and
		/// InternalPath are not carried over. Reading Image here can resolve the source's
		/// reference, which needs the source's Parent.
		/// </summary>
		public TrnFormActionElement Clone()
		{
			return new TrnFormActionElement
			{
				Name = Name,
				Caption = Caption,
				Tooltip = Tooltip,
				Image = Image,
				AlternateText = AlternateText,
				Confirm = Confirm,
				ConfirmMessage = ConfirmMessage,
				ImageClass = ImageClass,
				ButtonClass = ButtonClass,
				ShowInExtraSmall = ShowInExtraSmall,
				ShowInSmall = ShowInSmall,
				ShowInMedium = ShowInMedium,
				ShowInLarge = ShowInLarge
			};
		}
		IValriRexInstanceElement IValriRexInstanceElement.Clone() { return Clone(); }
		#endregion
		#region Private Methods
		/// <summary>
		/// An action has no children. An empty path returns this element, and any non-empty path
		/// throws, naming its first segment.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			else
			{
				string name = path[0];
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
			}
		}
		#endregion
		/// <summary>
		/// Returns Name formatted as text; a null Name becomes an empty string.
		/// </summary>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", Name);
		}
	}
}
