/*
 * Holds the attribute and variable children of one level grid in a pattern instance and reports
 * them to shared generation code through the CommonAttributes overrides, most of which return
 * fixed values. Children enter through Add, AddAttribute or AddVariable, and an ItemAdded handler
 * on the item collection sets each child's Parent to this object or rejects any other type.
 * LoadFrom rebuilds all state from a PatternInstanceElement of type "Attributes", and SaveTo
 * writes it back, storing page, scroll, height and width only when they were explicitly set.
 * GetElement follows a list of path segments down to a nested child element.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using System;
using System.Collections.Generic;
namespace GarmeLin.ValriRex {
	public class AttributesElement : CommonAttributes, IEnumerable<IValriRexInstanceElement>, IValriRexInstanceElement, IK2BInstanceElement  {
		/// <summary>
		/// Stays "&lt;Unknown&gt;" until LoadFrom copies the element name; SaveTo does not write
		/// it.
		/// </summary>
		protected string m_ElementName;
		private string m_Page;
		/// <summary>
		/// Each Is...Default flag pairs with the string field above it; while true, SaveAttribute
		/// leaves that property out of the saved element.
		/// </summary>
		private bool m_IsPageDefault;
		private string m_Scroll;
		private bool m_IsScrollDefault;
		private string m_Height;
		private bool m_IsHeightDefault;
		private string m_Width;
		private bool m_IsWidthDefault;
		/// <summary>
		/// Only AttributeElement or VariableElement children are accepted, because Items_ItemAdded
		/// throws for any other type.
		/// </summary>
		private BaseCollection<IValriRexInstanceElement> m_Items;
		private LevelGridElement m_Parent;
		private string m_InternalPath;
		/// <summary>
		/// Builds a new collection on each call from the filtered Variables view, typed as the base
		/// CommonVariable.
		/// </summary>
		public override IBaseCollection<CommonVariable> GetVariables() {
			return new BaseCollection<CommonVariable>(Variables.ConvertEnumerable<CommonVariable>());
		}
		public override IBaseCollection<CommonAttribute> GetAttributes() {
			return new BaseCollection<CommonAttribute>(Attributes.ConvertEnumerable<CommonAttribute>());
		}
		public override string GetScroll() {
			return Scroll;
		}
		public override string GetHeight() {
			return Height;
		}
		public override string GetWidth() {
			return Width;
		}
		public override string GetPageOptions() {
			return PageOptions;
		}
		/// <summary>
		/// Paging mode and scroll bar are reported as empty strings because this element stores no
		/// setting for them.
		/// </summary>
		public override string GetPagingMode() {
			return string.Empty;
		}
		public override string GetScrollBar() {
			return string.Empty;
		}
		public override Jalnora.SELDAZO.Common.FreezeColumnTitlesEnum GetFreezeColumnTitles() {
			return Jalnora.SELDAZO.Common.FreezeColumnTitlesEnum.DoNotFreezeColumnTitles;
		}
		public override Jalnora.SELDAZO.Common.HorizontalScrollEnum GetHorizontalScroll() {
			return Jalnora.SELDAZO.Common.HorizontalScrollEnum.NoHorizontalScroll;
		}
		public override Artech.Genexus.Common.CustomTypes.UniqueType GetUnique() {
			return null;
		}
		public override bool GetAllowRuntimeColumnSelection() {
			return AllowRuntimeColumnSelection;
		}
		public override bool GetShouldGenerateNoResultsLabel() {
			return false;
		}
		/// <summary>
		/// The code is the grid name, so it needs Parent to be set.
		/// </summary>
		public override string GetCode() {
			return GridName;
		}
		/// <summary>
		/// Exposes the same children as Items, cast to IK2BInstanceElement in a new collection on
		/// each read.
		/// </summary>
		public override IBaseCollection<IK2BInstanceElement> IItems {
			get {
				return new BaseCollection<IK2BInstanceElement>(Items.ConvertEnumerable<IK2BInstanceElement>());
			}
		}
		public bool AllowRuntimeColumnSelection {
			get {
				return false;
			}
		}
		public bool UseBaseTrn {
			get {
				return false;
			}
		}
		public string PageOptions {
			get {
				return null;
			}
		}
		public override string BaseTrn {
			get {
				return String.Empty;
			}
		}
		public override DataSelector FormDataSelector {
			get {
				return null;
			}
		}
		public override string[] DataSelectorParameterValues {
			get {
				return null;
			}
		}
		protected override string FormCustomRender {
			get {
				return String.Empty;
			}
		}
		/// <summary>
		/// Derived from the parent, e.g. a parent named "Orders" gives "GridOrders". Reading it
		/// while Parent is null throws NullReferenceException.
		/// </summary>
		public override string GridName {
			get {
				return "Grid" + Parent.Name;
			}
		}
		protected override string FormOrdersCondition {
			get {
				return String.Empty;
			}
		}
		public override CommonActions GetRelatedActionsNode() {
			return null;
		}
		public override Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses GetConditionalRowClasses() {
			return null;
		}
		public override IEnumerable<string> GetAllContextConditions() {
			return null;
		}
		public override bool GenerateConditionsInConditionsPart() {
			return true;
		}
		public override int GetPageSize() {
			return 0;
		}
		public override CommonOrders GetRelatedOrders() {
			return null;
		}
		public override CommonFilter GetRelatedFilter() {
			return null;
		}
		public override bool ShouldGenerateOrderByUserControl() {
			return false;
		}
		public override bool GetValueAutomaticRefresh() {
			return false;
		}
		public override bool GetGenerateGridSettings() {
			return false;
		}
		protected override IGridObjectElement GetGridObjectElement() {
			return null;
		}
		/// <summary>
		/// Initialize runs first so the item collection and its parenting handler exist before any
		/// Add.
		/// </summary>
		public AttributesElement() {
			Initialize();
		}
		/// <summary>
		/// Resets every setting to "&lt;default&gt;" with its flag true and swaps in an empty item
		/// collection with the handler attached, which also drops any earlier children.
		/// </summary>
		public void Initialize() {
			m_ElementName = "<Unknown>";
			m_Page = "<default>";
			m_IsPageDefault = true;
			m_Scroll = "<default>";
			m_IsScrollDefault = true;
			m_Height = "<default>";
			m_IsHeightDefault = true;
			m_Width = "<default>";
			m_IsWidthDefault = true;
			m_Items = new BaseCollection<IValriRexInstanceElement>();
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IValriRexInstanceElement>>(Items_ItemAdded);
		}
		/// <summary>
		/// A null Parent makes this getter throw, while the IK2BInstanceElement version below uses
		/// ?. and returns null instead.
		/// </summary>
		public ValriRexInstance Instance {
			get {
				return ((IValriRexInstanceElement)Parent).Instance;
			}
		}
		IK2BInstance IK2BInstanceElement.Instance {
			get {
				return ((IK2BInstanceElement)Parent)?.Instance;
			}
		}
		/// <summary>
		/// Casting through object allows any reference type to be requested; if the instance is not
		/// a TData, the cast throws InvalidCastException.
		/// </summary>
		public TData GetInstance<TData>() where TData : class {
			return (TData)(object)Instance;
		}
		public LevelGridElement Parent {
			get {
				return m_Parent;
			}
			internal set {
				m_Parent = value;
			}
		}
		IValriRexInstanceElement IValriRexInstanceElement.Parent {
			get {
				return Parent;
			}
		}
		IK2BInstanceElement IK2BInstanceElement.Parent {
			get {
				return Parent;
			}
		}
		IK2BInstanceElement IK2BInstanceElement.Clone() {
			return Clone();
		}
		internal string ElementName {
			get {
				return m_ElementName;
			}
		}
		public string Page {
			get {
				return m_Page;
			}
			// Any assignment, even of "<default>", clears the default flag, so SaveTo will then
			// write the value.
			set {
				m_Page = value;
				m_IsPageDefault = false;
			}
		}
		public string Scroll {
			get {
				return m_Scroll;
			}
			set {
				m_Scroll = value;
				m_IsScrollDefault = false;
			}
		}
		public string Height {
			get {
				return m_Height;
			}
			set {
				m_Height = value;
				m_IsHeightDefault = false;
			}
		}
		public string Width {
			get {
				return m_Width;
			}
			set {
				m_Width = value;
				m_IsWidthDefault = false;
			}
		}
		/// <summary>
		/// Rebuilt on every read by filtering m_Items, so it keeps insertion order among attributes
		/// only. The result is a read-only copy, so new children must go through Add or
		/// AddAttribute.
		/// </summary>
		public IBaseCollection<AttributeElement> Attributes {
			get {
				IBaseCollection<AttributeElement> attributes = new BaseCollection<AttributeElement>();
				foreach (IValriRexInstanceElement item in m_Items) {
					if (item is AttributeElement) {
						attributes.Add((AttributeElement)item);
					}
				}
				return attributes.AsReadOnly();
			}
		}
		public IBaseCollection<VariableElement> Variables {
			get {
				IBaseCollection<VariableElement> variables = new BaseCollection<VariableElement>();
				foreach (IValriRexInstanceElement item in m_Items) {
					if (item is VariableElement) {
						variables.Add((VariableElement)item);
					}
				}
				return variables.AsReadOnly();
			}
		}
		public IBaseCollection<IValriRexInstanceElement> Items {
			get { return m_Items; }
		}
		public IEnumerator<IValriRexInstanceElement> GetEnumerator() {
			return m_Items.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return m_Items.GetEnumerator();
		}
		/// <summary>
		/// Adding raises ItemAdded, whose handler sets the child's Parent or throws
		/// PatternInstanceException for an unexpected type.
		/// </summary>
		public void Add(IValriRexInstanceElement item) {
			m_Items.Add(item);
		}
		public AttributeElement AddAttribute() {
			AttributeElement attribute = new AttributeElement();
			m_Items.Add(attribute);
			return attribute;
		}
		public AttributeElement AddAttribute(Artech.Genexus.Common.Objects.Attribute attribute) {
			AttributeElement attributeElement = new AttributeElement(attribute);
			m_Items.Add(attributeElement);
			return attributeElement;
		}
		/// <summary>
		/// Returns the first attribute whose Attribute equals the argument under ==, searching in
		/// insertion order.
		/// </summary>
		public AttributeElement FindAttribute(Artech.Genexus.Common.Objects.Attribute attribute) {
			return Attributes.Find(delegate(AttributeElement attributeElement) {
				return attributeElement.Attribute == attribute;
			});
		}
		void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e) {
			e.Data.Parent = this;
		}
		public VariableElement AddVariable() {
			VariableElement variable = new VariableElement();
			m_Items.Add(variable);
			return variable;
		}
		public VariableElement AddVariable(string name) {
			VariableElement variable = new VariableElement(name);
			m_Items.Add(variable);
			return variable;
		}
		/// <summary>
		/// String == is an ordinal, case-sensitive match, and the first match in order wins.
		/// </summary>
		public VariableElement FindVariable(string name) {
			return Variables.Find(delegate(VariableElement variableElement) {
				return variableElement.Name == name;
			});
		}
		void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableElement> e) {
			e.Data.Parent = this;
		}
		void Items_ItemAdded(object sender, CollectionItemEventArgs<IValriRexInstanceElement> e) {
			if (e.Data is AttributeElement) {
				((AttributeElement)e.Data).Parent = this;
			}
			else if (e.Data is VariableElement) {
				((VariableElement)e.Data).Parent = this;
			}
			else {
				throw new PatternInstanceException(String.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
			}
		}
		public string InternalPath {
			get {
				return m_InternalPath;
			}
			internal set {
				m_InternalPath = value;
			}
		}
		internal void LoadFrom(PatternInstanceElement element) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			// InternalPath is copied before the type check runs.
			InternalPath = element.InternalPath;
			if (element.Type != "Attributes") {
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Attributes"));
			}
			// Clearing before reading means that loading twice does not duplicate children.
			Initialize();
			m_ElementName = element.Name;
			// Each setting reads both its value and whether the stored property is still default,
			// keeping the pair in step for SaveTo.
			m_Page = element.Attributes.GetPropertyValue<string>("page");
			m_IsPageDefault = element.Attributes.IsPropertyDefault("page");
			m_Scroll = element.Attributes.GetPropertyValue<string>("scroll");
			m_IsScrollDefault = element.Attributes.IsPropertyDefault("scroll");
			m_Height = element.Attributes.GetPropertyValue<string>("height");
			m_IsHeightDefault = element.Attributes.IsPropertyDefault("height");
			m_Width = element.Attributes.GetPropertyValue<string>("width");
			m_IsWidthDefault = element.Attributes.IsPropertyDefault("width");
			// Children are dispatched by Name, not Type. Any name other than "attribute" or
			// "variable" is skipped without error.
			foreach (PatternInstanceElement child in element.Children) {
				string type = child.Name;
				switch (type) {
					case "attribute":
						AttributeElement attribute = new AttributeElement();
						attribute.LoadFrom(child);
						Add(attribute);
						break;
					case "variable":
						VariableElement variable = new VariableElement();
						variable.LoadFrom(child);
						Add(variable);
						break;
				}
			}
		}
		internal void SaveTo(PatternInstanceElement element) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Attributes") {
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Attributes"));
			}
			// The target is cleared first, so it holds only the current state afterwards.
			element.Initialize();
			// This flag is set for the duration of the writes and reset at the end.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "page", m_Page, m_IsPageDefault);
			SaveAttribute(element, "scroll", m_Scroll, m_IsScrollDefault);
			SaveAttribute(element, "height", m_Height, m_IsHeightDefault);
			SaveAttribute(element, "width", m_Width, m_IsWidthDefault);
			// Children are written in m_Items order, so after a reload each child keeps the index
			// that GetElement uses.
			foreach (IValriRexInstanceElement child in m_Items) {
				if (child is AttributeElement) {
					PatternInstanceElement childElement = element.Children.AddNewElement("attribute");
					((AttributeElement)child).SaveTo(childElement);
				}
				else if (child is VariableElement) {
					PatternInstanceElement childElement = element.Children.AddNewElement("variable");
					((VariableElement)child).SaveTo(childElement);
				}
			}
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		/// <summary>
		/// Writes only explicit, non-null values. For example, Scroll set to "True" is saved, while
		/// a scroll still at "&lt;default&gt;" with its flag true leaves the property absent.
		/// </summary>
		void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault) {
			if (!isAttDefault && attValue != null) {
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		/// <summary>
		/// Copies the four settings and a clone of each child. Each Add re-parents the cloned child
		/// to the new object, while Parent, ElementName and InternalPath are not copied.
		/// </summary>
		public AttributesElement Clone() {
			AttributesElement clone = new AttributesElement();
			clone.Page = Page;
			clone.Scroll = Scroll;
			clone.Height = Height;
			clone.Width = Width;
			foreach (IValriRexInstanceElement item in this) {
				clone.Add(item.Clone());
			}
			return clone;
		}
		IValriRexInstanceElement IValriRexInstanceElement.Clone() {
			return Clone();
		}
		/// <summary>
		/// Removes the first segment from the caller's list and passes the rest down to the child.
		/// The index counts only children of the named kind: with items [attribute, variable,
		/// attribute], the segment attribute with index 1 reaches the second attribute, which is
		/// the third item.
		/// </summary>
		internal object GetElement(List<string> path) {
			if (path.Count == 0) {
				return this;
			}
			string pathPart;
			int pathIndex;
			ValriRexInstance.ParseChildPath(path[0], out pathPart, out pathIndex);
			path.RemoveAt(0);
			switch (pathPart) {
				case "attribute":
					// An out-of-range index falls through to return null, whereas an unknown
					// segment name throws.
					if (Attributes != null && pathIndex >= 0 && pathIndex < Attributes.Count) {
						return Attributes[pathIndex].GetElement(path);
					}
					break;
				case "variable":
					if (Variables != null && pathIndex >= 0 && pathIndex < Variables.Count) {
						return Variables[pathIndex].GetElement(path);
					}
					break;
				default: throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", pathPart, GetType()));
			}
			return null;
		}
		/// <summary>
		/// Returns "Columns" whatever the content.
		/// </summary>
		public override string ToString() {
			return "Columns";
		}
		/// <summary>
		/// These constants repeat the literals Initialize uses. PageValue adds "&lt;unlimited&gt;",
		/// and ScrollValue adds "True" and "False".
		/// </summary>
		public static class HeightValue {
			public const string Default = "<default>";
		}
		public static class PageValue {
			public const string Default = "<default>";
			public const string Unlimited = "<unlimited>";
		}
		public static class ScrollValue {
			public const string Default = "<default>";
			public const string True = "True";
			public const string False = "False";
		}
		public static class WidthValue {
			public const string Default = "<default>";
		}
	}
}
