/*
 * Represents one query in a business analysis view and generates GeneXus event code that shows it,
 * optionally inside a collapsible section. Public fields are filled by OnLoadedFrom from the
 * pattern element's properties, and the generator methods write lines into a StringBuilder using
 * control names built from Code. A section is collapsible only when Title is non-empty and
 * Collapsible is set. When it also starts collapsed, the query viewer's object is assigned on the
 * first expansion, and a boolean variable named from Code records that this has happened. Style
 * classes and images come from the general settings of Instance.Model, which is reached through
 * Parent, so Parent must be set before any code is generated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	public class QueryObjectElement : IBusinessAnalysisQueryItem, IGarroTixInstanceElement
	{
		public KBObjectReference QueryObjectReference;
		public string Code;
		public string Title;
		public bool Collapsible;
		public bool StartCollapsed;
		public KBObjectReference IconReference;
		/// <summary>
		/// Resolved once at load time from IconReference.
		/// </summary>
		public Image Icon;
		public ComponentPosition ComponentPosition;
		public string AdditionalConditions;

		protected string m_ElementName;

		BusinessAnalysisViewElement m_Parent;

		string m_InternalPath;

		/// <summary>
		/// Resolved on every read. It is null when no reference is set or the object is not a
		/// QueryObject.
		/// </summary>
		public QueryObject QueryObject
		{
			get
			{
				return QueryObjectReference?.GetKBObject(Instance.Model) as QueryObject;
			}
		}

		string IBusinessAnalysisQueryItem.AdditionalConditions
		{
			get
			{
				return AdditionalConditions;
			}
		}

		string IBusinessAnalysisQueryItem.Title
		{
			get
			{
				return Title; 
			}
		}

		Image IBusinessAnalysisQueryItem.Icon
		{
			get
			{
				return Icon;
			}
		}

		string IBusinessAnalysisQueryItem.Code
		{
			get
			{
				return Code;
			}
		}

		bool IBusinessAnalysisQueryItem.Collapsible
		{
			get
			{
				return Collapsible;
			}
		}

		bool IBusinessAnalysisQueryItem.StartCollapsed
		{
			get
			{
				return StartCollapsed;
			}
		}

		ComponentPosition IBusinessAnalysisQueryItem.ComponentPosition
		{
			get
			{
				return ComponentPosition;
			}
		}

		private string GetIconThemeClass()
		{
			return SELDAZOGeneralSettings.Get(Instance.Model)
				.GetPropertyValue<string>("ComponentIconClass");
		}

		private string GetCollapsedContainerThemeClass()
		{
			return SELDAZOGeneralSettings.Get(Instance.Model)
				.GetPropertyValue<string>("ComponentContainerCollapsedClass");
		}

		private string GetTableComponentContainerClass()
		{
			return SELDAZOGeneralSettings.Get(Instance.Model)
				.GetPropertyValue<string>("ComponentContainerClass");
		}

		/// <summary>
		/// The image shown while the section is collapsed is the KB object that the general
		/// settings store as CollapsibleOpenImage, and its name is embedded in the generated code.
		/// </summary>
		private string CollapsedImageName()
		{
			return KBObject.Get(Instance.Model,
				SELDAZOGeneralSettings.Get(Instance.Model).CollapsibleOpenImage.EntityKey).Name;
		}

		/// <summary>
		/// The image shown while the section is expanded comes from the settings'
		/// CollapsibleCollapseImage key.
		/// </summary>
		private string OpenImageName()
		{
			return KBObject.Get(Instance.Model,
				OpenImageKey()).Name;
		}

		private EntityKey OpenImageKey()
		{
			return SELDAZOGeneralSettings.Get(Instance.Model).CollapsibleCollapseImage.EntityKey;
		}

		public bool ShouldGenerateCollapsibleSection()
		{
			return !String.IsNullOrEmpty(Title) && Collapsible;
		}

		/// <summary>
		/// The control names are built from Code, so Code "Sales" gives
		/// "QueryContainerTable_Sales", "CollapsibleImage_Sales" and so on.
		/// </summary>
		private string QueryContainerControlName()
		{
			return ("QueryContainerTable_" + Code);
		}

		private string CollapsibleImageControlName()
		{
			return ("CollapsibleImage_" + Code);
		}

		private string ResponsiveTableMainContainerControlName()
		{
			return ("ResponsiveTable_MainContainer_" + Code);
		}

		private string TitleTextBlockControlName()
		{
			return ("TitleTextBlock_" + Code);
		}

		/// <summary>
		/// Gives the name of the loaded-flag variable, "Sales_Loaded" for Code "Sales". The
		/// generated code refers to it as &amp;Sales_Loaded.
		/// </summary>
		private string IsQueryLoaded()
		{
			return Code + "_Loaded";
		}

		private string QueryViewerControlName()
		{
			return "QueryViewer_" + Code;
		}

		private string ToogleCollapsibleSectionSub
		{
			// The subroutine name is wrapped in single quotes, for example
			// 'ToggleCollapsibleSection(Sales)'.
			get { return $"'ToggleCollapsibleSection({Code})'"; }
		}

		/// <summary>
		/// Only a section that starts collapsed needs startup code. It hides the container, shows
		/// the collapsed image, clears the loaded flag and adds the collapsed style class.
		/// </summary>
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateCollapsibleSection() && StartCollapsed)
			{
				sb.AppendLine(QueryContainerControlName() + ".Visible = False");
				sb.AppendLine(CollapsibleImageControlName() + ".FromImage(" + CollapsedImageName() + ")");
				sb.AppendLine("&" + IsQueryLoaded() + " = False");
				// Builds a class expression that joins the container class and the collapsed class
				// with a space literal.
				sb.AppendLine(ResponsiveTableMainContainerControlName() + ".Class = StyleClass:" + GetTableComponentContainerClass() + " + !\" \" + StyleClass:" + GetCollapsedContainerThemeClass());
			}
		}

		/// <summary>
		/// Each of the three parts emits nothing unless the section is collapsible.
		/// </summary>
		public void AppendEventsAndSubroutines(StringBuilder sb)
		{
			AppendTitleClickEvent(sb);
			AppendCollapsibleImageEvent(sb);
			AppendToggleSubroutineCode(sb);
		}

		public void AppendTitleClickEvent(StringBuilder sb)
		{
			if (ShouldGenerateCollapsibleSection())
			{
				sb.AppendLine("Event " + TitleTextBlockControlName() + ".Click");
				sb.AppendLine("Do " + ToogleCollapsibleSectionSub);
				sb.AppendLine("EndEvent");
			}
		}

		public void AppendCollapsibleImageEvent(StringBuilder sb)
		{
			if (ShouldGenerateCollapsibleSection())
			{
				sb.AppendLine("Event " + CollapsibleImageControlName() + ".Click");
				sb.AppendLine("Do " + ToogleCollapsibleSectionSub);
				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// When the container is visible, the generated subroutine collapses it. Otherwise it
		/// expands the container and, for a section that started collapsed, assigns the query
		/// object once behind the loaded flag. A section that did not start collapsed already had
		/// its query assigned at startup.
		/// </summary>
		public void AppendToggleSubroutineCode(StringBuilder sb)
		{
			if (ShouldGenerateCollapsibleSection())
			{
				sb.AppendLine("Sub " + ToogleCollapsibleSectionSub);
				sb.AppendLine("If " + QueryContainerControlName() + ".Visible");
				sb.AppendLine(QueryContainerControlName() + ".Visible = False");
				sb.AppendLine(CollapsibleImageControlName() + ".FromImage(" + CollapsedImageName() + ")");
				sb.AppendLine(ResponsiveTableMainContainerControlName() + ".Class = StyleClass:" + GetTableComponentContainerClass() + " + !\" \" + StyleClass:" + GetCollapsedContainerThemeClass());
				sb.AppendLine("Else");
				sb.AppendLine(QueryContainerControlName() + ".Visible = True");
				sb.AppendLine(CollapsibleImageControlName() + ".FromImage(" + OpenImageName() + ")");
				sb.AppendLine(ResponsiveTableMainContainerControlName() + ".Class = StyleClass:" + GetTableComponentContainerClass());
				if (StartCollapsed)
				{
					sb.AppendLine("If not &" + IsQueryLoaded());
					AssignQueryObject(sb);
					sb.AppendLine("&" + IsQueryLoaded() + " = True");
					sb.AppendLine("EndIf");
				}
				sb.AppendLine("EndIf");
				sb.AppendLine("EndSub");
			}
		}

		/// <summary>
		/// A section that starts collapsed assigns its query only if the container is visible at
		/// this point, and it then sets the flag so the toggle does not assign it again. Any other
		/// section assigns its query unconditionally.
		/// </summary>
		public void AssignQueryObjectIfNeeded(StringBuilder sb)
		{
			if (ShouldGenerateCollapsibleSection() && StartCollapsed)
			{
				sb.AppendLine("If " + QueryContainerControlName() + ".Visible");
				AssignQueryObject(sb);
				sb.AppendLine("&" + IsQueryLoaded() + "=True");
				sb.AppendLine("EndIf");
			}
			else
			{
				AssignQueryObject(sb);
			}
		}

		private void AssignQueryObject(StringBuilder sb)
		{
			// Writes the resolved object's qualified name as a quoted string into the viewer's
			// ObjectName, so QueryObjectReference must be set.
			sb.AppendLine(QueryViewerControlName() + ".ObjectName = !\"" + QueryObjectReference.GetKBObject(Instance.Model).QualifiedNameString + "\"");
		}

		public void AddVariables(IDictionary<string, string> varDefinitionList)
		{
			// The flag variable is declared only in the case where the generated code refers to
			// it.
			if (ShouldGenerateCollapsibleSection() && StartCollapsed)
				Helper.AddVariable(varDefinitionList, IsQueryLoaded(), Artech.Genexus.Common.Helpers.Variables.Basic(IsQueryLoaded(), "Set to true if query has been loaded", eDBType.BOOLEAN));
		}

		public QueryObjectElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
		}

		public GarroTixInstance Instance
		{
			get
			{
				// Casts the parent to the element interface to reach the owning instance, so
				// Parent must be set.
				return (Parent as IGarroTixInstanceElement).Instance;
			}
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement)Parent)?.Instance;
			}
		}


		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public BusinessAnalysisViewElement Parent
		{
			get
			{
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}

			internal set
			{
				m_InternalPath = value;
			}
		}

		/// <summary>
		/// Records the element's path, checks that its type is "QueryObject", resets the name, and
		/// then reads the properties.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "QueryObject")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "QueryObject"));

			Initialize();

			m_ElementName = element.Name;

			OnLoadedFrom(element);
		}

		/// <summary>
		/// Each value is read through its property descriptor's singleton. The icon is resolved
		/// through the element's own instance model, not through Parent. AdditionalConditions keeps
		/// only the StrCode text, or null when the property is not set.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			QueryObjectReference = QueryObjectProperty.Instance.GetValue(element.Attributes);
			Code = QueryCodeProperty.Instance.GetValue(element.Attributes);
			Title = QueryTitleProperty.Instance.GetValue(element.Attributes);
			IconReference = QueryIconProperty.Instance.GetValue(element.Attributes);
			Icon = IconReference == null ? null : IconReference.GetKBObject(element.Instance.Model) as Image;
			Collapsible = QueryCollapsibleProperty.Instance.GetValue(element.Attributes);
			StartCollapsed = QueryStartCollapsedProperty.Instance.GetValue(element.Attributes);
			ComponentPosition = ComponentPositionProperty.Instance.GetValue(element.Attributes);
			AdditionalConditions = QueryAdditionalConditionsProperty.Instance.GetValue(element.Attributes)?.StrCode;
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "QueryObject")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "QueryObject"));

			// Clears the target element before recording its path.
			element.Initialize();

			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Returns a fresh element in its initial state.
		/// </summary>
		public QueryObjectElement Clone()
		{
			return new QueryObjectElement();
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// An empty path returns this element. Any further segment throws, because no children can
		/// be looked up.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			else
			{
				string childName = path[0];
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
		}

		public override string ToString()
		{
		   // Returns "<Unknown>" until LoadFrom sets the name.
		   return ElementName;
		}
	}
}
