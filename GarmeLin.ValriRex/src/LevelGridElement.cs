/*
 * Defines three pattern-instance elements: a nested grid level, a popover tied to an attribute or
 * variable, and a textblock. Each keeps its values next to "is default" flags; LoadFrom fills them
 * from a PatternInstanceElement, and SaveTo writes back only the values that are not default,
 * between setting and resetting the "PatternInstanceElementIsSerializing" flag on the target. The
 * owning container sets Parent, and Instance is reached through that link, so members that need
 * the model require a parent. The grid level and the textblock emit HTML and abstract layout
 * markup, while the popover supplies the control name, link and condition its common base asks
 * for. GetElement resolves a path of child names through each element's children.
 */
using System;
using Artech.Genexus.Common;
using LanviRa.Utils;
using System.Collections.Generic;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;
using Artech.Common.Helpers.Structure;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;


using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using System.Globalization;
using System.Linq;
using GarmeLin.SELDAZO.Common.Item;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
namespace GarmeLin.ValriRex
{
	/// <summary>
	/// A transaction level shown as a collapsible grid: a header textblock with the Description,
	/// and a content section that holds the HTML of the owned AttributesElement. Initialize and the
	/// Attributes setter both point that child's Parent back at this element.
	/// </summary>
	public class LevelGridElement : GarmeLin.SELDAZO.Common.ElementInterfaces.IItem.IItemContainer, ILayoutGenerator, ITabularSectionComponent, IValriRexInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Set from the source element's Name in LoadFrom; it stays "&lt;Unknown&gt;" until then.
		/// </summary>
		protected string m_ElementName;
		private string m_Name;
		/// <summary>
		/// True until Name is assigned or loaded as non-default; SaveTo skips writing "name" while
		/// it is true.
		/// </summary>
		private bool m_IsNameDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private AttributesElement m_Attributes;
		private IValriRexInstanceElement m_Parent;
		private string m_InternalPath;
		
		/// <summary>
		/// Builds nested sections whose ids come from Name. For example, Name "Lines" gives
		/// div_level_container_Lines, div_level_header_Lines, textBlock_header_Lines and
		/// div_level_content_Lines. The header is closed before the content opens, so header and
		/// content sit side by side inside the container.
		/// </summary>
		public string ToHtml(ItemInForm itemInForm)
        {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			ValriRexSettings settings = this.Instance.Settings;
			sb.Append(WebFormHelper.BeginSection(string.Format("div_level_container_{0}", this.Name),
				settings.Theme.Transaction.SectionGridLevelContainer));

			Dictionary<string, string> sectionProperties = new Dictionary<string, string>();
			string divHeaderName = string.Format("div_level_header_{0}", this.Name);
			// The header's onclick passes four theme class names to the client function
			// ChangeDivClassAndColapseDiv, for the open and collapsed header and the open and
			// collapsed content.
			sectionProperties.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", "Section_GridLevelHeaderOpen", "Section_GridLevelHeaderColapse", "Section_GridLevelContent", "Section_GridLevelContentColapse"));
			sectionProperties.Add("id", divHeaderName);
			sectionProperties.Add("class", settings.Theme.Transaction.GridLevelHeaderSection);
			// The tooltip text is the "GridLevelHeaderTitle" property of the general settings for
			// this model.
			sectionProperties.Add("title", SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("GridLevelHeaderTitle"));
			string divContentName = string.Format("div_level_content_{0}", this.Name);
			// Opens the header from the property dictionary, so onclick, id, class and title all
			// come from the entries added above.
			sb.Append(WebFormHelper.BeginSection(sectionProperties, this.Instance.Model));
			sb.Append(WebForm.TextBlock(string.Format("textBlock_header_{0}", this.Name), settings.Theme.Transaction.LevelGridHeaderTitle, this.Description));
			sb.Append(WebFormHelper.EndSection());
			sb.Append(WebForm.BeginSection(divContentName, settings.Theme.Transaction.GridLevelContentSection));

			Dictionary<string, object> extraProperties = new Dictionary<string,object>();
			// Scroll is resolved from the element's own value and the TrnGrid setting; the result
			// decides whether an extra scroll section wraps the attributes.
			bool addScroll = Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.Attributes.Scroll, this.Instance.Settings.Grid.TrnGrid.Scroll);
			// Las propiedades de ancho y alto solo tienen efecto si se define la propiedad de Scroll.
			if (addScroll)
			{
				String height = Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.Attributes.Height, settings.Grid.TrnGrid.Height);
				String width  = Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.Attributes.Width,  settings.Grid.TrnGrid.Width);
				// A height or width that resolves to null or empty is left out, so the scroll
				// section gets only the sizes that have text.
				if (!String.IsNullOrEmpty(height)) extraProperties.Add("height", height);
				if (!String.IsNullOrEmpty(width))  extraProperties.Add("width",  width);

				sb.Append(WebForm.BeginSection("", "Section_Scroll", extraProperties));
			}
            sb.Append(this.Attributes.ToHtml(false, false));
			
			// Closes the scroll section only if it was opened, keeping every begin matched by an
			// end.
			if (addScroll)
				sb.Append(WebFormHelper.EndSection());

			// The first close ends the content section and the second ends the container; the
			// header was already closed before the content.
			sb.Append(WebFormHelper.EndSection());
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Layout counterpart of ToHtml, without the collapsible header. The header textblock is
		/// added only when Description is not empty, and the attributes' abstract form goes in its
		/// own section item.
		/// </summary>
		public string ToAbstractLayout(ItemInForm itemInForm)
        {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			ValriRexSettings settings = this.Instance.Settings;
			sb.Append(WebLayoutHelper.BeginSection("div_level_container_" + this.Name, settings.Theme.Transaction.SectionFreeStyleLevelContainer));

			if (!string.IsNullOrEmpty(this.Description))
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.TextBlock("textBlock_header_" + this.Name, settings.Theme.Transaction.LevelFreeStyleHaderTitle, this.Description));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(this.Attributes.GetAbstractWebForm());
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Label for responsive-size settings, for example "Grid: Lines".
		/// </summary>
		public string GetResponsiveSizesDescription()
		{
			return "Grid: " + this.Name;
		}

		/// <summary>
		/// Appends two lines of generated code to the caller's builder, setting the grid to one row
		/// in insert mode and to zero rows otherwise. With Name "Lines" the first line is
		/// "GridLines.Rows = 1 If &amp;Mode = K2BTrnMode.Insert;".
		/// </summary>
		internal void GenrarateGridRowsSettingsContent(System.Text.StringBuilder sb)
		{
			sb.AppendLine(string.Format("{0}.Rows = 1 If &Mode = K2BTrnMode.Insert;", LevelHtmlId));
			sb.AppendLine(string.Format("{0}.Rows = 0 If &Mode <> K2BTrnMode.Insert;", LevelHtmlId));
        }

		/// <summary>
		/// Control name of the level's grid, "Grid" followed by Name, as used in the generated Rows
		/// code.
		/// </summary>
		private String LevelHtmlId
		{
			get { return String.Format("Grid{0}", Name); }
		}

		/// <summary>
		/// Returns a new empty list on each call, so this container reports no positioned items of
		/// its own.
		/// </summary>
		public IList<IElementRelativePositionItem> GetIItems()
		{
			return new List<IElementRelativePositionItem>();

		}
		
		
		public IEnumerable<CommonLineSeparator> GetLineSeparators()
		{
			return Enumerable.Empty<CommonLineSeparator>();
		}

		public LevelGridElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets values and flags to their defaults and creates a fresh AttributesElement owned by
		/// this element. Parent and InternalPath are not touched, so LoadFrom can call this after
		/// setting InternalPath without losing it.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_Attributes = new AttributesElement();
			m_Attributes.Parent = this;
		}

		/// <summary>
		/// Delegates to Parent, so a null Parent throws NullReferenceException here.
		/// </summary>
		public ValriRexInstance Instance
		{
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			// The null-conditional operator makes a null Parent give null here instead of
			// throwing.
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// Casts through object, so TData must be ValriRexInstance or a type it derives from or
		/// implements; any other type throws InvalidCastException.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public IValriRexInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string Name
		{
			get { return m_Name; }
			// Any assignment, even an empty or unchanged value, marks the name as non-default so
			// that SaveTo writes it.
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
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

		public AttributesElement Attributes
		{
			get { return m_Attributes; }
			// Rejects null and reparents the new child, so Attributes is never null and its Parent
			// is this element.
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				m_Attributes = value;
				m_Attributes.Parent = this;
			}
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		/// <summary>
		/// Requires an element of type "LevelGrid". After Initialize it reads name and description
		/// with their default flags. Only children named "Attributes" are loaded, and going through
		/// the setter reparents them; if there are several, the last one wins.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "LevelGrid")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "LevelGrid"));

			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");

			foreach (PatternInstanceElement childElement in element.Children)
			{
				if (childElement.Name == "Attributes")
				{
					AttributesElement attributesElement = new AttributesElement();
					attributesElement.LoadFrom(childElement);
					Attributes = attributesElement;
				}
			}
		}

		/// <summary>
		/// Initialize clears the target before anything is written. Values still flagged as default
		/// are not written, so on the next LoadFrom they read back as default. The attributes go to
		/// the child found by the name "Attributes" in the target's Children.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "LevelGrid")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "LevelGrid"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);

			if (m_Attributes != null)
			{
				PatternInstanceElement attributesElement = element.Children["Attributes"];
				m_Attributes.SaveTo(attributesElement);
			}

			// Copies the target's InternalPath back, so this element's path matches the element it
			// was saved to.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes a value only if it is non-default and not null; a Name that was never set leaves
		/// "name" unwritten.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// The initializer goes through the setters, so the copy has Name and Description flagged
		/// as non-default. Parent, InternalPath and the element name are not copied, which leaves
		/// them null, null and "&lt;Unknown&gt;".
		/// </summary>
		public LevelGridElement Clone()
		{
			return new LevelGridElement { Name = Name, Description = Description, Attributes = Attributes.Clone() };
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// An empty path returns this element. Otherwise the first segment is removed from the
		/// caller's list, and the rest is passed to Attributes when that segment names
		/// "Attributes". For example, ["Attributes", X] becomes [X] handed to
		/// Attributes.GetElement, and any other child name throws PatternInstanceException.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName;
			int childIndex;
			ValriRexInstance.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);

			if (childName == "Attributes")
			{
				if (Attributes != null)
					return Attributes.GetElement(path);

				return null;
			}

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		/// <summary>
		/// Fixed text, the same for every level whatever its Name.
		/// </summary>
		public override string ToString()
		{
			return "Grid Level";
		}
	}
	/// <summary>
	/// Popover on a form item that links to a web panel. It keeps the panel as a loaded reference
	/// and resolves it lazily, together with its arguments and an optional condition, and feeds
	/// these to the CommonPopOver base through the overrides.
	/// </summary>
	public class PopOverElement : GarmeLin.SELDAZO.Common.CommonElements.CommonPopOver, IValriRexInstanceElement, IK2BInstanceElement
	{
        protected string m_ElementName;
		/// <summary>
		/// Cached panel object, filled from m_WebComponentReference on the first WebComponent read.
		/// </summary>
		private Artech.Genexus.Common.Objects.WebPanel m_WebComponent;
		/// <summary>
		/// Reference that gets persisted; LoadFrom and SaveTo work with this reference, not with
		/// the panel object.
		/// </summary>
		private Artech.Architecture.Common.Objects.KBObjectReference m_WebComponentReference;
		private bool m_IsWebComponentDefault;
		private string m_Condition;
		private bool m_IsConditionDefault;
		private ArgumentsElement m_Arguments;
		private IValriRexInstanceElement m_Parent;
		private string m_InternalPath;
		
		/// <summary>
		/// Name of the attribute or variable that owns the popover, taken from the Parent's type;
		/// any other parent gives null.
		/// </summary>
		public override string GetControl() 
		{
            if (this.Parent is AttributeElement)
                return (this.Parent as AttributeElement).AttributeName;
			if (this.Parent is VariableElement)
				return (this.Parent as VariableElement).VariableName;
			if (this.Parent is VariableInFormSectionElement)
				return (this.Parent as VariableInFormSectionElement).VariableName;
			else
				return null;
        }
		
		/// <summary>
		/// Joins the argument values with commas inside a Link call on the panel's qualified name.
		/// For example, panel "WPInfo" with values "&amp;Id" and "&amp;Mode" gives
		/// "WPInfo.Link(&amp;Id,&amp;Mode)", and no arguments gives "WPInfo.Link()". A null
		/// WebComponent throws.
		/// </summary>
		public override string GetUrl() 
		{ 
			string arguments = string.Join(",", (this != null ? Arguments.Arguments.ConvertAll(arg => arg.Value).ToArray() : null));
			
			return string.Format("{0}.Link({1})", this.WebComponent.QualifiedName, arguments);
		}
		
		public override string GetCondition() 
		{ 
			return Condition; 
		}
		
		public override void  SetWebPanel(Artech.Genexus.Common.Objects.WebPanel webPanel) 
		{
			this.WebComponent = webPanel; 
		}
		
		/// <summary>
		/// Creates the collection if needed (the setter reparents it), then appends a new argument
		/// holding the given value.
		/// </summary>
		public override void AddArgument(string argument) 
		{
			if(this.Arguments == null)
				this.Arguments = new ArgumentsElement();
			
			this.Arguments.AddArgument().Value = argument;
		}
		
		public override Artech.Genexus.Common.Objects.WebPanel GetWebPanel() 
		{ 
			return this.WebComponent; 
		}
		
		public override Jalnora.SELDAZO.Common.CommonArguments GetArugments() 
		{ 
			return this.Arguments; 
		}

		public PopOverElement()
		{
			Initialize();
		}

		/// <summary>
		/// Leaves the panel unset and flagged as default, and creates an empty ArgumentsElement
		/// owned by this popover.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_WebComponent = null;
			m_WebComponentReference = null;
			m_IsWebComponentDefault = true;
			m_Condition = "";
			m_IsConditionDefault = true;
			m_Arguments = new ArgumentsElement();
			m_Arguments.Parent = this;
		}

		public ValriRexInstance Instance
		{
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public IValriRexInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public Artech.Genexus.Common.Objects.WebPanel WebComponent
		{
			// When only the reference was loaded, the first read resolves it against
			// Instance.Model and caches the panel, so this needs a Parent chain that reaches an
			// instance.
			get
			{
				if (m_WebComponent == null && m_WebComponentReference != null)
					m_WebComponent = (Artech.Genexus.Common.Objects.WebPanel)m_WebComponentReference.GetKBObject(Instance.Model);

				return m_WebComponent;
			}
			// Keeps the object and the reference in step; assigning null clears both, and any
			// assignment marks the value as non-default.
			set
			{
				m_WebComponent = value;
				m_WebComponentReference = value != null ? new KBObjectReference(value) : null;
				m_IsWebComponentDefault = false;
			}
		}

		/// <summary>
		/// Null when no panel is set or the reference does not resolve; otherwise the panel's Name.
		/// </summary>
		public string WebComponentName
		{
			get
			{
				if (WebComponent == null)
					return null;

				return WebComponent.Name;
			}
		}

		public string Condition
		{
			get { return m_Condition; }
			set
			{
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}

		public ArgumentsElement Arguments
		{
			get { return m_Arguments; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				m_Arguments = value;
				m_Arguments.Parent = this;
			}
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		/// <summary>
		/// Requires an element of type "PopOver". Only the panel reference is read here, and the
		/// panel itself is resolved later by the WebComponent getter. Only children named
		/// "arguments" (lowercase) are loaded.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "PopOver")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "PopOver"));

			Initialize();
			m_ElementName = element.Name;
			m_WebComponentReference = element.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference");
			m_IsWebComponentDefault = element.Attributes.IsPropertyDefault("webComponent");
			m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");

			foreach (PatternInstanceElement childElement in element.Children)
			{
				if (childElement.Name == "arguments")
				{
					ArgumentsElement argumentsElement = new ArgumentsElement();
					argumentsElement.LoadFrom(childElement);
					Arguments = argumentsElement;
				}
			}
		}

		/// <summary>
		/// Saves the panel as "webComponentReference", skipping it while it is default or null, and
		/// writes the arguments to the child named "arguments".
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "PopOver")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "PopOver"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "webComponentReference", m_WebComponentReference, m_IsWebComponentDefault);
			SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);

			if (m_Arguments != null)
			{
				PatternInstanceElement argumentsElement = element.Children["arguments"];
				m_Arguments.SaveTo(argumentsElement);
			}

			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Reading WebComponent may resolve the reference, which needs this element's Parent. The
		/// setter then builds a new reference for the copy, and the arguments are cloned.
		/// </summary>
		public PopOverElement Clone()
		{
			return new PopOverElement { WebComponent = WebComponent, Condition = Condition, Arguments = Arguments.Clone() };
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Same path walk as the grid level, but the only child it recognizes is "arguments".
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName;
			int childIndex;
			ValriRexInstance.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);

			if (childName == "arguments")
			{
				if (Arguments != null)
					return Arguments.GetElement(path);

				return null;
			}

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		/// <summary>
		/// Reading WebComponentName can resolve the panel; with no panel the text is "PopOver ()".
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "PopOver ({0})", WebComponentName);
		}
	}
	/// <summary>
	/// Static text placed in a form as a base item. It renders its Caption with theme Class under
	/// the control name Name. Because it carries no data, label, link or type, most IBaseItem
	/// members return null, false or empty.
	/// </summary>
	public class TextblockElement : GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem, GarmeLin.SELDAZO.Common.Item.IBaseItem, GarmeLin.SELDAZO.Common.ILayoutGenerator, IValriRexInstanceElement, IK2BInstanceElement
	{
		protected string m_ElementName;
		private string m_Name;
		private bool m_IsNameDefault;
		private string m_Class;
		private bool m_IsClassDefault;
		private string m_Caption;
		private bool m_IsCaptionDefault;
		private IValriRexInstanceElement m_Parent;
		private string m_InternalPath;
		/// <summary>
		/// Builds the layout textblock from Name, Class and Caption.
		/// </summary>
		public string AbstractLayoutValue(Dictionary<string, object> properties)
		{
			return WebLayoutHelper.TextBlock(this.Name, this.Class, this.Caption);
		}

		/// <summary>
		/// A textblock has no variable form, so the variable variant returns the same markup.
		/// </summary>
		public string AbstractLayoutVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			return AbstractLayoutValue(properties);
		}

		/// <summary>
		/// Unlike the layout version, this passes the caller's properties through to the HTML
		/// textblock.
		/// </summary>
		public string HtmlValue(Dictionary<string, object> properties)
		{
			return WebForm.TextBlock(this.Name, this.Class, this.Caption, properties);
		}

		public string HtmlVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			return HtmlValue(properties);
		}

		public DescriptionLayoutValue DescriptionLayout()
		{
			return DescriptionLayoutValue.Auto;
		}

		public bool ForceGenerateSeparateDescription()
		{
			return false;
		}

		public Boolean ShouldBeIncludedInForm()
		{
			return true;
		}

		#region IBaseItem interface methods
		
		public string GetBaseItemName()
		{
			return Name;
		}

		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		public string GetContextualHelpValue()
		{
			return null;
		}

		public CommonControlInfo GetControlInfo()
		{
			return null;
		}

		public string GetDescription()
		{
			return string.Empty;
		}

		public string GetDescriptionTheme()
		{
			return null;
		}

		public string GetFormat()
		{
			return null;
		}

		/// <summary>
		/// The id is the same as Name and GetBaseItemName, so renaming the textblock changes all of
		/// them.
		/// </summary>
		public string GetId()
		{
			return Name;
		}

		public bool GetIsVariable()
		{
			return false;
		}

		public string GetLabelControlName()
		{
			return null;
		}

		public string GetLeftText()
		{
			return null;
		}

		public string GetLeftTextControlName()
		{
			return null;
		}

		public string GetLeftTextTheme()
		{
			return null;
		}

		public Jalnora.SELDAZO.Common.CommonLink GetLink()
		{
			return null;
		}

		public ElementRelativePositionEnum GetElementRelativePosition()
		{
			return ElementRelativePosition;
		}

        public string GetResponsiveSizesDescription(KBModel model) 
		{
			return "Textblock: " + Name;
		}

		public string GetRightText()
		{
			return null;
		}

		public string GetRightTextControlName()
		{
			return null;
		}

		public string GetRightTextTheme()
		{
			return null;
		}

		/// <summary>
		/// For example, Name "Info" gives "TableTextblockInfoContainer".
		/// </summary>
		public string GetTableContainerControlName()
		{
			return "TableTextblock"+this.Name+"Container";
		}

		public string GetThemeClass()
		{
			return Class;
		}

		public Artech.Genexus.Common.ITypedObject GetTypeInfo()
		{
			return null;
		}

		public bool GetVisible()
		{
			return true;
		}
		
		public string HtmlDescription(Dictionary<string, object> properties)
		{
			return null;
		}

		public bool IsRequired()
		{
			return false;
		}

        public void ItemStartCode(System.Text.StringBuilder sb)
		{
		}
		
		/// <summary>
		/// Any call throws NotSupportedException, so a textblock must not be placed where a grid
		/// column name is requested.
		/// </summary>
		public string GetGridColumnControlName(bool shouldGenerateGridWithoutBaseTable)
		{
			throw new NotSupportedException();
		}

		public string GetTooltip()
		{
			return null;
		}

		public string GetAlternateText()
		{
			return null;
		}
		
		
        #endregion

		/// <summary>
		/// Renders with an empty property set; both form outputs depend only on Name, Class and
		/// Caption.
		/// </summary>
		public string ToHtml(ItemInForm itemInForm)
		{
			return HtmlValue(new Dictionary<string, object>());
		}
		
		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			return AbstractLayoutValue(new Dictionary<string, object>());
		}

		public TextblockElement()
		{
			Initialize();
		}

		/// <summary>
		/// Setting Name through the property marks it as non-default, so SaveTo will write it.
		/// </summary>
		public TextblockElement(string name)
		{
			Initialize();
			Name = name;
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_Class = "";
			m_IsClassDefault = true;
			m_Caption = "";
			m_IsCaptionDefault = true;
		}

		public ValriRexInstance Instance
		{
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public IValriRexInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string Name
		{
			get { return m_Name; }
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		public string Class
		{
			get { return m_Class; }
			set
			{
				m_Class = value;
				m_IsClassDefault = false;
			}
		}

		public string Caption
		{
			get { return m_Caption; }
			set
			{
				m_Caption = value;
				m_IsCaptionDefault = false;
			}
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		/// <summary>
		/// Requires an element of type "Textblock". It reads name, class and caption with their
		/// default flags, then hands the same element to OnLoadedFrom for the relative position.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Textblock")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Textblock"));

			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_Class = element.Attributes.GetPropertyValue<string>("class");
			m_IsClassDefault = element.Attributes.IsPropertyDefault("class");
			m_Caption = element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
			OnLoadedFrom(element);
		}

		/// <summary>
		/// The position is read through ElementRelativePositionProperty from the element's
		/// attributes and stored in the auto-property, whose setter is private.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			ElementRelativePosition = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(element.Attributes);
		}

		/// <summary>
		/// Initialize clears the target, and only the non-default name, class and caption are
		/// written. The textblock has no children to save.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Textblock")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Textblock"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "class", m_Class, m_IsClassDefault);
			SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// The copy gets Name, Class and Caption through the setters, so all three are flagged as
		/// non-default.
		/// </summary>
		public TextblockElement Clone()
		{
			return new TextblockElement { Name = Name, Class = Class, Caption = Caption };
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// A textblock has no children: an empty path returns it, and any other path throws with
		/// its first segment unparsed.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		/// <summary>
		/// Returns Name as is, which is empty for an unnamed textblock.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0}", Name);
		}

		/// <summary>
		/// Set only by OnLoadedFrom during LoadFrom, and returned by GetElementRelativePosition.
		/// </summary>
		public ElementRelativePositionEnum ElementRelativePosition { get; private set; }
	}
}
