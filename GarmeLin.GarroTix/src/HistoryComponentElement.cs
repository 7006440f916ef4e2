/*
 * Holds the settings of one history component of a pattern instance and turns them into source
 * text for a web panel that hosts a history web component, keyed by the primary key of the entity
 * manager's related transaction. LoadFrom fills the fields from a PatternInstanceElement, and
 * SaveTo writes them back. Each property has an "is default" flag: Initialize and loading set it,
 * setters clear it, and saving skips flagged values. Generation code and lazy reference lookups
 * reach the instance through Parent, so the container must set Parent before they run.
 * SetProperties applies template and general settings to the generated web panel.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;

using GarmeLin.SELDAZO.Common;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.WebForm;
using System.Xml.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen;

using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Artech.Genexus.Common.Helpers;
using Strings = LanviRa.Utils.Helpers.Strings;
using Variables = Artech.Genexus.Common.Helpers.Variables;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Image = Artech.Genexus.Common.Objects.Image;

namespace GarmeLin.GarroTix
{
	public  class HistoryComponentElement : AbstractComponentElement, ISetProperties, IGarroTixInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Set only by OnLoadedFrom at the end of LoadFrom. SaveTo does not write it and Clone does
		/// not copy it, so it keeps its value only on objects that were loaded.
		/// </summary>
		public ComponentPosition ComponentPosition;

		#region Constructors

		/// <summary>
		/// Initialize runs first so every field and default flag starts from a known state.
		/// </summary>
		public HistoryComponentElement()
		{
			Initialize();
		}

		/// <summary>
		/// Setting Code through the property clears its default flag, so SaveTo will write this
		/// code even if it equals the default.
		/// </summary>
		public HistoryComponentElement(string code)
		{
			Initialize();
			Code = code;
		}

		#endregion

		#region AbstractComponentElement Implementation

		public override string GetCode()
		{
			return Code;
		}

		public override string GetCondition()
		{
			return Condition;
		}

		public override bool ShouldCheckConditionInForEach()
		{
			return CheckConditionInForEach;
		}

		public override string GetDescription()
		{
			return Description;
		}

		public override string GetTitleExpression()
		{
			return TitleValue;
		}

		public override Image GetComponentIconImage()
		{
			return Icon;
		}

		public override Attribute GetTitleAttribute()
		{
			return TitleAtt;
		}

		public override string GetObjectName()
		{
			return ObjectName;
		}

		public override ComponentPosition GetComponentPosition()
		{
			return ComponentPosition;
		}

		public override ComponentsElement GetComponentsElement()
		{
			return Parent;
		}

		public override Transaction GetRelatedTransaction()
		{
			// No transaction is tied to this component itself; key data comes from
			// EntityManagerElement.RelatedTransaction instead.
			return null;
		}

		public override string GetComponentType()
		{
			return "History";
		}

		public override string GetWebComponentArguments()
		{
			// Turns the root primary key into a variable list in key order, e.g. keys CustomerId
			// and OrderId give "&CustomerId, &OrderId". An empty key gives "".
			return string.Join(", ", EntityManagerElement.RelatedTransaction.Structure.Root.PrimaryKey.Select(trnAtt => $"&{trnAtt.Name}"));
		}

		public override string GetSecurityCondition()
		{
			// ObjectName is placed verbatim inside a quoted literal, e.g. "HistWC" yields ...
			// !"HistWC",  !""). AppendLoadTabVariableCode reuses this text as its If guard.
			return "K2BIsAuthorizedActivityName.Udp(!\"AuditQuery\",\"AuditQuery\", K2BStandardActivityType.List, !\"" + ObjectName + "\",  !\"\")";
		}

		public override bool IsCollapsible()
		{
			return Collapsible;
		}

		public override bool GetStartCollapsed()
		{
			return StartCollapsed;
		}
		#endregion

		#region General

		/// <summary>
		/// Emits the four fixed variables used by GetStartEvent, plus one variable per key
		/// attribute. The key variables take the attribute's own name, so the "&amp;Name"
		/// references in GetRules and GetStartEvent resolve to them.
		/// </summary>
		public string GetVariables()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Variables.BasedOnAttribute("AAId", "AAId"));
			sb.Append(Variables.BasedOnAttribute("AEId", "AEId"));
			sb.Append(Variables.Sdt("AuditAttributes", "K2BAuditAttributes"));
			sb.Append(Variables.Sdt("AuditAttributesItem", "K2BAuditAttributes.K2BAuditAttributesItem"));
			foreach (TransactionAttribute trnAtt in EntityManagerElement.RelatedTransaction.Structure.Root.PrimaryKey)
			{
				sb.Append(Variables.BasedOnAttribute(trnAtt.Name, trnAtt.Name));
			}
			return sb.ToString();
		}

		public string GetRules()
		{
			// e.g. key CustomerId gives "parm(In:&CustomerId);". An empty key gives "parm();".
			return $"parm({string.Join(", ", EntityManagerElement.RelatedTransaction.Structure.Root.PrimaryKey.Select(trnAtt => $"In:&{trnAtt.Name}"))});";
		}

		/// <summary>
		/// Builds the Start event. It looks up the entity id by transaction name and collects one
		/// item per key attribute, pairing an attribute id with the value as text. It then creates
		/// the web component from both.
		/// </summary>
		public string GetStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Event Start");
			sb.AppendLine(string.Format("\t&AEId = K2BAuditGetEntityIdFromTrnName.Udp(!\"{0}\")", EntityManagerElement.RelatedTransactionName));
			sb.AppendLine("\t&AuditAttributes = new()");
			foreach (TransactionAttribute trnAtt in EntityManagerElement.RelatedTransaction.Structure.Root.PrimaryKey)
			{
				sb.AppendLine("\t&AuditAttributesItem = new()");
				// The attribute is found at run time by its GUID, which is written into the
				// generated text as a string literal.
				sb.AppendLine(string.Format("\t&AuditAttributesItem.AttributeId = K2BAuditGetAttributeIdFromGUID.Udp(Guid.FromString(\"{0}\"))", trnAtt.Attribute.Guid));
				// String-typed keys are assigned as they are. Any other type is converted with
				// ToString().Trim() so AttributeValue always gets text.
				if (trnAtt.Attribute.IsStringITypedObject())
				{
					sb.AppendLine(string.Format("\t&AuditAttributesItem.AttributeValue = &{0}", trnAtt.Name));
				}
				else
				{
					sb.AppendLine(string.Format("\t&AuditAttributesItem.AttributeValue = &{0}.ToString().Trim()", trnAtt.Name));
				}

				sb.AppendLine("\t&AuditAttributes.Add(&AuditAttributesItem)");
			}
			// "HistoryComponent" must match the web component control name that both
			// GetAbstractWebForm and GetHtmlWebForm emit.
			sb.AppendLine("\tHistoryComponent.Object = K2BAuditHistory.Create(&AEId, &AuditAttributes)");
			sb.AppendLine("EndEvent");
			return sb.ToString();
		}

		#endregion

		#region Web UX
		public string GetWebForm()
		{
			// Exact string match. Any other setting value, including null, selects the abstract
			// layout.
			if (Instance.WebFormDefaults == "Previous versions compatible")
				return GetHtmlWebForm();
			else
				return GetAbstractWebForm();
		}

		/// <summary>
		/// Each Begin call must be closed by its End call in reverse order, or the emitted layout
		/// will not nest properly. The single cell holds only the HistoryComponent web component.
		/// </summary>
		private string GetAbstractWebForm()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(WebMultiForm.BeginMultiForm(1));

			sb.AppendLine(WebMultiForm.BeginLayoutForm(1));
			sb.AppendLine(WebLayoutHelper.BeginLayout());

			sb.AppendLine(WebLayoutHelper.BeginResponsiveTable(null, "MainTable", ""));
			sb.AppendLine(WebLayoutHelper.BeginTableRow());
			sb.AppendLine(WebLayoutHelper.BeginTableCell("MainTableCell", ""));

			sb.AppendLine(WebLayoutHelper.WebComponent("HistoryComponent", ""));

			sb.AppendLine(WebLayoutHelper.EndTableCell());
			sb.AppendLine(WebLayoutHelper.EndTableRow());
			sb.AppendLine(WebLayoutHelper.EndResponsiveTable());

			sb.AppendLine(WebLayoutHelper.EndLayout());
			sb.AppendLine(WebMultiForm.EndLayoutForm());
			sb.AppendLine(WebMultiForm.EndMultiForm());

			return sb.ToString();
		}

		/// <summary>
		/// HTML-form variant of the same single-table, single-cell layout.
		/// </summary>
		private string GetHtmlWebForm()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("<Body>");
			sb.AppendLine(WebForm.BeginTable("MainTable", ""));
			sb.AppendLine(WebForm.BeginTableRow());
			sb.AppendLine(WebForm.BeginTableCell());

			sb.AppendLine(WebForm.WebComponent("HistoryComponent", ""));

			sb.AppendLine(WebForm.EndTableCell());
			sb.AppendLine(WebForm.EndTableRow());
			sb.AppendLine(WebForm.EndTable());
			sb.AppendLine("</Body>");

			return sb.ToString();
		}
		#endregion

		#region Audit

		/// <summary>
		/// Appends to the caller's builder an If block that builds &amp;Tab and adds it to
		/// &amp;Tabs. The block uses the same security condition as GetSecurityCondition, so the
		/// tab only appears when that check passes.
		/// </summary>
		public void AppendLoadTabVariableCode(StringBuilder sb)
		{
			sb.AppendLine("If " + GetSecurityCondition());
			sb.AppendLine("&Tab = new()");
			sb.AppendLine("&Tab.Code = !\"" + Code + "\"");
			// Description goes through Strings.DelimitText, while Code is written directly inside
			// a literal.
			sb.AppendLine("&Tab.Description = " + Strings.DelimitText(Description));
			// Qualifies ObjectName against the module of Instance.ParentObject and links it with
			// the same key arguments as GetWebComponentArguments.
			sb.AppendLine("&Tab.WebComponent = " + ModuleHelper.GetQualifiedName(Instance.ParentObject, ObjectName) + ".Link(" + GetWebComponentArguments() + ")");
			// The tab's link points at the entity manager object, using its own generated argument
			// list.
			sb.AppendLine("&Tab.Link = " + EntityManagerElement.ObjectName + ".Link(" + EntityManagerElement.ArgumentsHelper.GenerateArguments(true) + ")");
			sb.AppendLine("&Tab.ComponentType = K2BComponentType.");
			sb.AppendLine("&Tabs.Add(&Tab)");
			sb.AppendLine("EndIf");
		}

		#endregion
		/// <summary>
		/// Resets every field and marks every property as default. It does not touch Parent,
		/// InternalPath or ComponentPosition. LoadFrom calls it first, so a previously loaded
		/// Arguments child and cached title or icon objects are dropped.
		/// </summary>
		public void Initialize()
		{
			//Root
			m_ElementName = "<Unknown>";
			//Properties
			m_ObjectName = "";
			m_IsObjectNameDefault = true;
			// "K2BHistory" is the default code; because its flag is true, SaveTo leaves it out.
			m_Code = "K2BHistory";
			m_IsCodeDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_TitleAtt = null;
			m_TitleAttReference = null;
			m_IsTitleAttDefault = true;
			m_TitleValue = "";
			m_IsTitleValueDefault = true;
			m_Icon = null;
			m_IconReference = null;
			m_IsIconDefault = true;
			m_Condition = "";
			m_IsConditionDefault = true;
			m_CheckConditionInForEach = true;
			m_IsCheckConditionInForEachDefault = true;
			m_Collapsible = false;
			m_IsCollapsibleDefault = true;
			m_StartCollapsed = false;
			m_IsStartCollapsedDefault = true;
			//Children
			m_Arguments = null;
		}
		/// <summary>
		/// Throws PatternApplicationException unless kbObject is a non-null WebPanel. It then
		/// applies each optional setting, and properties whose switch is off are left as they are,
		/// except Theme.
		/// </summary>
		public void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings)
		{
			if (kbObject == null)
				throw new PatternApplicationException(string.Format("{0} Is Null", "kbObject"));
			if (!(kbObject is WebPanel))
				throw new PatternApplicationException(string.Format("{0} is not a {1}", kbObject.Name, "WebPanel"));

			GarroTixInstance k2bInstance = Instance;
			GarroTixSettings settings = k2bInstance.Settings;
			WebPanel webPanel = kbObject as WebPanel;

			webPanel.Description = Description;
			if (k2bInstance.Settings.Template.SetAuthorizationToWebComponents)
				webPanel.SetPropertyValue("IntegratedSecurityLevel", "SecurityHigh");
			if (settings.Template.SetAllowNonStandardFunctions)
				webPanel.SetPropertyValue("STD_FUNC_OBJECT", "No");
			// WebUX is written only when it differs from the current value.
			if (generalSettings.GetSmoothUXValue() != webPanel.GetPropertyValue<string>("WebUX"))
				webPanel.SetPropertyValue("WebUX", generalSettings.GetSmoothUXValue());
			// Theme resolution order: the instance theme first, then the general-settings theme
			// property, then a reset to the default. When SetObjectTheme is off, the theme is
			// always reset.
			if (generalSettings.GetPropertyValue<bool>("SetObjectTheme"))
			{
				if (k2bInstance.Theme != null)
					webPanel.SetPropertyValue("Theme", new ThemeWebReference(k2bInstance.Theme.Key));
				else
				{
					// Responsive generation reads a different general-settings property than the
					// plain "Theme" one.
					var property = k2bInstance.ShouldGenerateResponsive() ? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : "Theme";
					if (generalSettings.GetPropertyValue<KBObjectReference>(property) != null)
						webPanel.SetPropertyValue("Theme", new ThemeWebReference(generalSettings.GetPropertyValue<KBObjectReference>(property).EntityKey));
					else
						webPanel.GetPropertyDefinition("Theme").ResetValue(webPanel);
				}
			}
			else
			{
				webPanel.GetPropertyDefinition("Theme").ResetValue(kbObject);
			}
			if (generalSettings.GetPropertyValue<bool>("SetPermissionPrefixInAllObjects"))
			{
				kbObject.SetPropertyValue("IntegratedSecurityPermissionPrefix", "AuditQuery");
			}
		}
		#region Instance / Parent
		public GarroTixInstance Instance
		{
			// Throws if Parent is null or does not implement IGarroTixInstanceElement.
			// The explicit IK2BInstanceElement version returns null in that case instead.
			get => (Parent as IGarroTixInstanceElement).Instance;
		}
		IK2BInstance IK2BInstanceElement.Instance
		{
			get => (Parent as IK2BInstanceElement)?.Instance;
		}

		/// <summary>
		/// Casts through object. A TData that is not compatible with GarroTixInstance throws
		/// InvalidCastException, and a null Instance returns null.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		/// <summary>
		/// Only code in this assembly can reparent the element; Instance and the lazy getters
		/// depend on it.
		/// </summary>
		public ComponentsElement Parent
		{
			get => m_Parent;
			internal set => m_Parent = value;
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get => Parent;
		}
		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get => Parent;
		}

		/// <summary>
		/// Explicit interface clones delegate to the public Clone, so every clone path behaves the
		/// same way.
		/// </summary>
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}
		#endregion
		#region Properties

		#region AbstractComponentElement
		/// <summary>
		/// Holds the loaded element's name; until LoadFrom runs it is "&lt;Unknown&gt;".
		/// </summary>
		internal string ElementName
		{
			get => m_ElementName;
		}
		/// <summary>
		/// Every property setter below follows one pattern: store the value and clear its default
		/// flag, so SaveTo persists it.
		/// </summary>
		public string ObjectName
		{
			get => m_ObjectName;
			set
			{
				m_ObjectName = value;
				m_IsObjectNameDefault = false;
			}
		}
		public string Code
		{
			get => m_Code;
			set
			{
				m_Code = value;
				m_IsCodeDefault = false;
			}
		}
		public string Description
		{
			get => m_Description;
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}
		/// <summary>
		/// Lazy: on the first get after loading, the stored reference is resolved against
		/// Instance.Model and cached, which needs Parent to be set. The setter keeps object and
		/// reference in step, and null clears both.
		/// </summary>
		public Attribute TitleAtt
		{
			get
			{
				if (m_TitleAtt == null && m_TitleAttReference != null)
					m_TitleAtt = (Attribute)m_TitleAttReference.GetKBObject(Instance.Model);
				return m_TitleAtt;
			}
			set
			{
				m_TitleAtt = value;
				m_TitleAttReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsTitleAttDefault = false;
			}
		}
		/// <summary>
		/// Null when no title attribute is set or the reference does not resolve.
		/// </summary>
		public string TitleAttName
		{
			get
			{
				return TitleAtt?.Name;
			}
		}
		public string TitleValue
		{
			get => m_TitleValue;
			set
			{
				m_TitleValue = value;
				m_IsTitleValueDefault = false;
			}
		}
		/// <summary>
		/// Same lazy resolve-and-cache scheme as TitleAtt, using the icon reference.
		/// </summary>
		public Image Icon
		{
			get
			{
				if (m_Icon == null && m_IconReference != null)
					m_Icon = (Image)m_IconReference.GetKBObject(Instance.Model);
				return m_Icon;
			}
			set
			{
				m_Icon = value;
				m_IconReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsIconDefault = false;
			}
		}
		public string IconName
		{
			get
			{
				return Icon?.Name;
			}
		}
		public string Condition
		{
			get => m_Condition;
			set
			{
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}
		public bool CheckConditionInForEach
		{
			get => m_CheckConditionInForEach;
			set
			{
				m_CheckConditionInForEach = value;
				m_IsCheckConditionInForEachDefault = false;
			}
		}
		public bool Collapsible
		{
			get => m_Collapsible;
			set
			{
				m_Collapsible = value;
				m_IsCollapsibleDefault = false;
			}
		}
		public bool StartCollapsed
		{
			get => m_StartCollapsed;
			set
			{
				m_StartCollapsed = value;
				m_IsStartCollapsedDefault = false;
			}
		}
		#endregion

		#region ComponentsElement
		/// <summary>
		/// A non-null child is reparented to this element. Assigning null leaves the old child's
		/// Parent unchanged.
		/// </summary>
		public ArgumentsElement Arguments
		{
			get => m_Arguments;
			set
			{
				m_Arguments = value;
				if (m_Arguments != null)
					m_Arguments.Parent = this;
			}
		}
		#endregion

		#region Common
		/// <summary>
		/// Copied from the element on load and again after each save.
		/// </summary>
		public string InternalPath
		{
			get => m_InternalPath;
			internal set => m_InternalPath = value;
		}
		#endregion
		#endregion

		#region Serialization
		/// <summary>
		/// Copies each attribute together with its default flag. Title and icon load only their
		/// references; the objects resolve later through the getters.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			#region Assertions
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "HistoryComponent")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "HistoryComponent"));
			#endregion
			Initialize();
			m_ElementName = element.Name;
			m_ObjectName = element.Attributes.GetPropertyValue<string>("objectName");
			m_IsObjectNameDefault = element.Attributes.IsPropertyDefault("objectName");
			m_Code = element.Attributes.GetPropertyValue<string>("code");
			m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_TitleAttReference = element.Attributes.GetPropertyValue<KBObjectReference>("titleAttReference");
			m_IsTitleAttDefault = element.Attributes.IsPropertyDefault("titleAtt");
			m_TitleValue = element.Attributes.GetPropertyValue<string>("titleValue");
			m_IsTitleValueDefault = element.Attributes.IsPropertyDefault("titleValue");
			m_IconReference = element.Attributes.GetPropertyValue<KBObjectReference>("iconReference");
			m_IsIconDefault = element.Attributes.IsPropertyDefault("icon");
			m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
			m_CheckConditionInForEach = element.Attributes.GetPropertyValue<bool>("checkConditionInForEach");
			m_IsCheckConditionInForEachDefault = element.Attributes.IsPropertyDefault("checkConditionInForEach");
			m_Collapsible = element.Attributes.GetPropertyValue<bool>("collapsible");
			m_IsCollapsibleDefault = element.Attributes.IsPropertyDefault("collapsible");
			m_StartCollapsed = element.Attributes.GetPropertyValue<bool>("startCollapsed");
			m_IsStartCollapsedDefault = element.Attributes.IsPropertyDefault("startCollapsed");
			// Only children named "arguments" are read, and if there are several, the last one
			// wins.
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "arguments")
				{
					ArgumentsElement newChild = new ArgumentsElement();
					newChild.LoadFrom(child);
					Arguments = newChild;
				}
			}
			// Runs after all properties and children are loaded, so ComponentPosition is read
			// last.
			OnLoadedFrom(element);
		}
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			this.ComponentPosition = ComponentPositionProperty.Instance.GetValue(element.Attributes);
		}
		/// <summary>
		/// Writes only non-default values, then the Arguments child if present. The silent
		/// PatternInstanceElementIsSerializing flag is set before the writes and reset after them.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			#region Assertions
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "HistoryComponent")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "HistoryComponent"));
			#endregion
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "objectName", m_ObjectName, m_IsObjectNameDefault);
			SaveAttribute(element, "code", m_Code, m_IsCodeDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "titleAttReference", m_TitleAttReference, m_IsTitleAttDefault);
			SaveAttribute(element, "titleValue", m_TitleValue, m_IsTitleValueDefault);
			SaveAttribute(element, "iconReference", m_IconReference, m_IsIconDefault);
			SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);
			SaveAttribute(element, "checkConditionInForEach", m_CheckConditionInForEach, m_IsCheckConditionInForEachDefault);
			SaveAttribute(element, "collapsible", m_Collapsible, m_IsCollapsibleDefault);
			SaveAttribute(element, "startCollapsed", m_StartCollapsed, m_IsStartCollapsedDefault);
			if (m_Arguments != null)
			{
				PatternInstanceElement newChild = element.Children.AddNewElement("arguments");
				m_Arguments.SaveTo(newChild);
			}
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		/// <summary>
		/// Leaves the attribute absent when it is default or null, so the next load sees it as
		/// default. For example, an untouched Code is skipped, while Condition set explicitly to ""
		/// is written.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		#endregion
		#region Clone
		/// <summary>
		/// Copies values through the setters, so every default flag on the clone ends up false, and
		/// its SaveTo writes all non-null values. Reading TitleAtt and Icon here may resolve
		/// references through Instance. Arguments is deep-cloned and reparented to the clone.
		/// </summary>
		public new HistoryComponentElement Clone()
		{
			HistoryComponentElement clone = new HistoryComponentElement();
			//Properties
			clone.ObjectName = ObjectName;
			clone.Code = Code;
			clone.Description = Description;
			clone.TitleAtt = TitleAtt;
			clone.TitleValue = TitleValue;
			clone.Icon = Icon;
			clone.Condition = Condition;
			clone.CheckConditionInForEach = CheckConditionInForEach;
			clone.Collapsible = Collapsible;
			clone.StartCollapsed = StartCollapsed;
			//Children
			if (Arguments != null)
				clone.Arguments = Arguments.Clone();
			return clone;
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}
		#endregion
		/// <summary>
		/// Resolves a child path one segment at a time and removes the first segment from the
		/// caller's list. An empty path returns this element, and "arguments" recurses into that
		/// child or returns null if there is none. Any other name throws PatternInstanceException.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			#region Assertions
			if (path.Count == 0)
				return this;
			#endregion
			//Eating one level
			GarroTixInstance.ParseChildPath(path[0], out string childName, out int childIndex);
			path.RemoveAt(0);
			//Searching child
			if (childName == "arguments")
			{
				if (Arguments != null)
					return Arguments.GetElement(path);
				else
					return null;
			}
			#region Assertions
			else
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			#endregion
		}
		public override string ToString()
		{
			// Uses the current culture and shows Code, e.g. "K2BAudit History Component
			// (K2BHistory)".
			return string.Format(CultureInfo.CurrentCulture, "K2BAudit History Component ({0})", Code);
		}

		#region Properties
		//Root
		protected string m_ElementName;
		//Properties
		private string m_ObjectName;
		/// <summary>
		/// Each m_Is...Default flag is true while its value came from Initialize or was default in
		/// the loaded element, and SaveTo omits flagged values.
		/// </summary>
		private bool m_IsObjectNameDefault;
		private string m_Code;
		private bool m_IsCodeDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private Attribute m_TitleAtt;
		/// <summary>
		/// The reference is what gets saved; m_TitleAtt only caches the resolved object.
		/// </summary>
		private KBObjectReference m_TitleAttReference;
		private bool m_IsTitleAttDefault;
		private string m_TitleValue;
		private bool m_IsTitleValueDefault;
		private Image m_Icon;
		/// <summary>
		/// Persisted form of the icon; m_Icon caches its resolved object.
		/// </summary>
		private KBObjectReference m_IconReference;
		private bool m_IsIconDefault;
		private string m_Condition;
		private bool m_IsConditionDefault;
		private bool m_CheckConditionInForEach;
		private bool m_IsCheckConditionInForEachDefault;
		private bool m_Collapsible;
		private bool m_IsCollapsibleDefault;
		private bool m_StartCollapsed;
		private bool m_IsStartCollapsedDefault;
		//Children
		private ArgumentsElement m_Arguments;
		//Common
		private ComponentsElement m_Parent;
		/// <summary>
		/// Path of the backing pattern element, refreshed by LoadFrom and SaveTo.
		/// </summary>
		private string m_InternalPath;
		#endregion
	}
}
