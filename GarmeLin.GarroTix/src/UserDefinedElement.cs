/*
 * Represents one user-defined component entry of a pattern instance: it points at a web panel and
 * carries its own code, description, title, icon, display condition, collapse settings and an
 * optional argument list. LoadFrom fills the fields from a stored "UserDefined" element, and
 * SaveTo writes them back. Object references are kept as KBObjectReference and resolved against
 * the owning instance's model only when first read. Each property setter clears a matching "is
 * default" flag, and SaveTo only writes values whose flag is cleared. The Get... overrides feed
 * these values to the base component logic, and GetWebComponentArguments builds the argument text
 * for calling the panel.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Diagnostics;
using Artech.Common;
using System.Linq;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Serves IGetArguments by handing out m_Arguments directly, and serves ISecurity through the
	/// security properties that OnLoadedFrom reads from the stored element.
	/// </summary>
	public class UserDefinedElement: AbstractComponentElement
	, Jalnora.SELDAZO.Common.IGetArguments, ISecurity
	, IGarroTixInstanceElement
	{
		#region overrides K2BComponentElement
		/// <summary>
		/// This property save the position where is added the element
		/// </summary>
		public Jalnora.SELDAZO.Common.ComponentPosition ComponentPosition;

		/// <summary>
		/// Holds "&lt;Unknown&gt;" after Initialize until LoadFrom copies the stored element's name
		/// in; only the internal ElementName property exposes it.
		/// </summary>
		protected string m_ElementName;
		private Artech.Genexus.Common.Objects.WebPanel m_Gxobject;
		/// <summary>
		/// The reference is what SaveTo persists; m_Gxobject is just a cache filled from it by the
		/// Gxobject getter.
		/// </summary>
		private KBObjectReference m_GxobjectReference;
		/// <summary>
		/// Each m_Is...Default flag pairs with the field above it and is true until a setter or
		/// LoadFrom says otherwise; SaveAttribute skips any value whose flag is true.
		/// </summary>
		private bool m_IsGxobjectDefault;
		private string m_Code;
		private bool m_IsCodeDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private Artech.Genexus.Common.Objects.Attribute m_TitleAtt;
		private KBObjectReference m_TitleAttReference;
		private bool m_IsTitleAttDefault;
		private string m_TitleValue;
		private bool m_IsTitleValueDefault;
		private Artech.Genexus.Common.Objects.Image m_Icon;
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
		/// <summary>
		/// Null means no argument list was configured, which makes GetWebComponentArguments derive
		/// one from the transaction's primary key.
		/// </summary>
		private ArgumentsElement m_Arguments;
		private GeneXus90ErrorToFixInConversionElement m_GeneXus90ErrorToFixInConversion;
		private GeneXus90WaringInConversionElement m_GeneXus90WaringInConversion;
		private ComponentsElement m_Parent;
		/// <summary>
		/// Copied from the stored element in both LoadFrom and SaveTo, so it mirrors the last
		/// element this object was read from or written to.
		/// </summary>
		private string m_InternalPath;

		/// <summary>
		/// These five values and ComponentPosition are filled only in OnLoadedFrom; Clone does not
		/// copy them, so a clone has HasSecurity false and null names.
		/// </summary>
		public bool HasSecurity { get; private set; }
		public string EntityName { get; private set; }
		public string TransactionName { get; private set; }
		public StandardActivityType StandardActivityType { get; private set; }
		public string UserActivity { get; private set; }
		public Jalnora.SELDAZO.Common.CommonArguments GetArguments() { return this.m_Arguments; }

		public override string GetCode()
		{
			return this.Code;
		}
		public override string GetCondition()
		{
			return this.Condition;
		}
		public override bool ShouldCheckConditionInForEach()
		{
			return this.CheckConditionInForEach;
		}
		public override string GetDescription()
		{
			return this.Description;
		}
		public override string GetTitleExpression()
		{
			return this.TitleValue;
		}

		public override Artech.Genexus.Common.Objects.Image GetComponentIconImage()
		{
			return this.Icon;
		}
		public override Artech.Genexus.Common.Objects.Attribute GetTitleAttribute()
		{
			return this.TitleAtt;
		}
		public override string GetObjectName()
		{
			return this.GxobjectName;
		}
		public override ComponentPosition GetComponentPosition()
		{
			return this.ComponentPosition;
		}
		public override ComponentsElement GetComponentsElement()
		{
			return this.Parent;
		}
		/// <summary>
		/// A user-defined component has no related transaction, so callers get null here.
		/// </summary>
		public override Transaction GetRelatedTransaction()
		{
			return null;
		}
		public override string GetComponentType()
		{
			return "UserDefined";
		}
		/// <summary>
		/// Security.CheckSecurityCode receives this element and can read the entity, transaction
		/// and activity values through ISecurity; without HasSecurity there is no condition at all.
		/// </summary>
		public override string GetSecurityCondition()
		{
			if (this.HasSecurity)
				return Security.CheckSecurityCode(this);
			return null;
		}
		public string ObjectName { get { return GetObjectName(); } }

		public override bool IsCollapsible()
		{
			return this.Collapsible;
		}

		public override bool GetStartCollapsed() { return this.StartCollapsed; }

		/// <summary>
		/// Dereferences Gxobject, so a web panel must be set or resolvable from its reference
		/// before this is called.
		/// </summary>
		protected override Module GetCalledObjectModule()
		{
			return this.Gxobject.Module;
		}

		public override string GetComponentQualifiedName()
		{
			return this.Gxobject.QualifiedName.ToString();
		}
		/// <summary>
		/// Has two paths. With no Arguments, it builds and assigns an ArgumentsElement holding one
		/// entry per root-level primary-key attribute of the entity manager's transaction, then
		/// generates the text with brackets. With Arguments present, it maps them into a fresh
		/// collection and generates the text without brackets. Because the first path assigns
		/// this.Arguments, every later call takes the second path.
		/// </summary>
		public override string GetWebComponentArguments()
		{
			bool generateBrackets = false;

			if (this.Arguments == null)
			{
				this.Arguments = new ArgumentsElement();

				// Follows EntityManagerElement.Parent.Transaction, so this path needs the element
				// to sit under an entity manager whose transaction is loaded.
				var primaryKeyAttributes = this.EntityManagerElement.Parent.Transaction.Structure.Root.PrimaryKey;
				foreach (TransactionAttribute att in primaryKeyAttributes)
				{
					var arg = new ArgumentElement();
					arg.Value = att.Name;
					this.Arguments.Arguments.Add(arg);
				}

				generateBrackets = true;
				// Arguments(this) reads the list just assigned, via GetArguments, not a copy.
				var thisArgs = new Arguments(this);

				return thisArgs.GenerateArguments(generateBrackets);
			}

			// Builds a separate collection so the stored Arguments keep their original values.
			var argsProcessed = new BaseCollection<IValue>();
			foreach (ArgumentElement argument in this.Arguments.Arguments)
			{
				// Attribute.Get looks the value up by name in the model; it gives null for
				// literals or variables that name no attribute.
				var att = Artech.Genexus.Common.Objects.Attribute.Get(Instance.Model, argument.Value);
				ArgumentElement newArg = new ArgumentElement();
				if (att != null)
				{
					// An attribute name becomes a variable with the "UD" prefix; for example an
					// argument "CustomerId" that names an attribute is passed as "&UDCustomerId",
					// while "5" or "&Mode" would go through unchanged at the else branch.
					newArg.Value = "&UD" + argument.Value;
				}
				else
				{
					newArg.Value = argument.Value;
				}
				argsProcessed.Add(newArg);
			}

			var argsr = new Arguments(argsProcessed);


			return argsr.GenerateArguments(generateBrackets);
		}

		#endregion
		#region Constructors
		/// <summary>
		/// Initialize sets every property to its default and marks it as default, so a new element
		/// saves nothing until properties are set.
		/// </summary>
		public UserDefinedElement()
		{
			this.Initialize();
		}
		/// <summary>
		/// Goes through the Code setter, so the code is marked non-default and SaveTo persists it
		/// even when it is an empty string.
		/// </summary>
		public UserDefinedElement(/*code*/string code)
			: this()
		{
			this.Code = code;
		}
		#endregion // Constructors
		#region Metadata Properties
		/// <summary>
		/// LoadFrom calls this first so that values absent from the stored element fall back to
		/// these defaults. Parent, InternalPath, ComponentPosition and the security properties are
		/// left as they are. CheckConditionInForEach is the only flag that starts true.
		/// </summary>
		public void Initialize()
		{	// Complete default constructor
			m_ElementName = "<Unknown>";
			m_Gxobject = null;
			m_GxobjectReference = null;
			m_IsGxobjectDefault = true;
			m_Code = "";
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
			m_Arguments = null;
			m_GeneXus90ErrorToFixInConversion = null;
			m_GeneXus90WaringInConversion = null;
		}
		#endregion // Metadata Properties
		#region IGarroTixInstanceElement Members
		/// <summary>
		/// Reaches the instance through Parent without a null check, so it needs Parent set; the
		/// explicit interface version below returns null instead when there is no parent.
		/// </summary>
		public GarroTixInstance Instance
		{
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return Parent?.Instance; }
		}

		/// <summary>
		/// The double cast through object lets the generic compile; a TData the instance is not
		/// compatible with raises InvalidCastException.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)this.Instance;
		}
		/// <summary>
		/// ENGLISH: Parent element in object hierarchy [MANDATORY] []
		/// </summary>
		public ComponentsElement Parent
		{
			get { return this.m_Parent; }
			// Internal setter; the owning ComponentsElement attaches the element, and Instance and
			// the lazy getters depend on that link.
			internal set { this.m_Parent = value; }
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return this.Parent; }
		}
		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}
		internal string ElementName
		{
			get { return m_ElementName; }
		}
		/// <summary>
		/// ENGLISH: gxobject [] EN
		/// </summary>
		public Artech.Genexus.Common.Objects.WebPanel Gxobject
		{
			// Resolves the stored reference against Instance.Model on first read and caches the
			// result; with neither an object nor a reference it returns null.
			get
			{
				if (m_Gxobject == null && m_GxobjectReference != null)
					m_Gxobject = (Artech.Genexus.Common.Objects.WebPanel)m_GxobjectReference.GetKBObject(Instance.Model);
				return m_Gxobject;
			}
			set
			{
				m_Gxobject = value;
				// Keeps object and reference in step, so setting null also drops the reference
				// that SaveTo would write.
				m_GxobjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsGxobjectDefault = false;
			}
		}
		public string GxobjectName {
			// Null when no web panel is set, which also makes GetObjectName and ObjectName null.
			get { return Gxobject != null? Gxobject.Name: null; }
		}
		/// <summary>
		/// ENGLISH: Code [MANDATORY] [] EN
		/// </summary>
		public string Code
		{
			get { return m_Code; }
			set
			{
				m_Code = value;
				m_IsCodeDefault = false;
			}
		}
		/// <summary>
		/// ENGLISH: Description EN
		/// </summary>
		public string Description
		{
			get { return m_Description; }
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}
		/// <summary>
		/// ENGLISH: Title att EN
		/// </summary>
		public Artech.Genexus.Common.Objects.Attribute TitleAtt
		{
			// Same lazy pattern as Gxobject: the reference from LoadFrom is turned into an
			// Attribute only when first needed.
			get
			{
				if (m_TitleAtt == null && m_TitleAttReference != null)
					m_TitleAtt = (Artech.Genexus.Common.Objects.Attribute)m_TitleAttReference.GetKBObject(Instance.Model);
				return m_TitleAtt;
			}
			set
			{
				m_TitleAtt = value;
				m_TitleAttReference = value != null ? new KBObjectReference(value) : null;
				m_IsTitleAttDefault = false;
			}
		}
		public string TitleAttName {
			get { return TitleAtt != null? TitleAtt.Name: null; }
		}
		/// <summary>
		/// ENGLISH: Title value EN
		/// </summary>
		public string TitleValue
		{
			get { return m_TitleValue; }
			set
			{
				m_TitleValue = value;
				m_IsTitleValueDefault = false;
			}
		}
		/// <summary>
		/// ENGLISH: Icon EN
		/// </summary>
		public Artech.Genexus.Common.Objects.Image Icon
		{
			// Same lazy resolution for the icon image, through the owning instance's model.
			get
			{
				if (m_Icon == null && m_IconReference != null)
					m_Icon = (Artech.Genexus.Common.Objects.Image)m_IconReference.GetKBObject(Instance.Model);
				return m_Icon;
			}
			set
			{
				m_Icon = value;
				m_IconReference = value != null ? new KBObjectReference(value) : null;
				m_IsIconDefault = false;
			}
		}
		public string IconName {
			get { return Icon != null? Icon.Name: null; }
		}
		/// <summary>
		/// ENGLISH: Condition EN
		/// </summary>
		public string Condition
		{
			get { return m_Condition; }
			set
			{
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}
		/// <summary>
		/// ENGLISH: Check condition in for each EN
		/// </summary>
		public bool CheckConditionInForEach
		{
			get { return m_CheckConditionInForEach; }
			set
			{
				m_CheckConditionInForEach = value;
				m_IsCheckConditionInForEachDefault = false;
			}
		}
		/// <summary>
		/// ENGLISH: Collapsible EN
		/// </summary>
		public bool Collapsible
		{
			get { return m_Collapsible; }
			set
			{
				m_Collapsible = value;
				m_IsCollapsibleDefault = false;
			}
		}
		/// <summary>
		/// ENGLISH: Start collapsed EN
		/// </summary>
		public bool StartCollapsed
		{
			get { return m_StartCollapsed; }
			set
			{
				m_StartCollapsed = value;
				m_IsStartCollapsedDefault = false;
			}
		}
		/// <summary>
		/// ENGLISH: arguments []
		/// </summary>
		public ArgumentsElement Arguments
		{
			get { return m_Arguments; }
			// Pointing the child's Parent back at this element lets it reach the instance through
			// the same parent chain.
			set
			{
				m_Arguments = value;
				if (m_Arguments != null)
					m_Arguments.Parent = this;
			}
		}
		/// <summary>
		/// ENGLISH: GeneXus90ErrorToFixInConversion []
		/// </summary>
		public GeneXus90ErrorToFixInConversionElement GeneXus90ErrorToFixInConversion
		{
			get { return m_GeneXus90ErrorToFixInConversion; }
			set
			{
				m_GeneXus90ErrorToFixInConversion = value;
				if (m_GeneXus90ErrorToFixInConversion != null)
					m_GeneXus90ErrorToFixInConversion.Parent = this;
			}
		}
		/// <summary>
		/// ENGLISH: GeneXus90WaringInConversion []
		/// </summary>
		public GeneXus90WaringInConversionElement GeneXus90WaringInConversion
		{
			get { return m_GeneXus90WaringInConversion; }
			set
			{
				m_GeneXus90WaringInConversion = value;
				if (m_GeneXus90WaringInConversion != null)
					m_GeneXus90WaringInConversion.Parent = this;
			}
		}
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		/// <summary>
		/// INTERNAL: Copy all properties from a given element
		/// </summary>
		/// <remarks>
		/// This is an internal method. Do *not* use it.
		/// </remarks>
		internal void LoadFrom(PatternInstanceElement element)
		{
			// Records the element's path before the type check, so it is kept even if loading
			// stops with an exception.
			this.InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			// Only elements of type "UserDefined" carry the properties read below; any other type
			// raises PatternInstanceException.
			if (element.Type != "UserDefined")
				throw new PatternInstanceException(string.Format(
							"Objects of class '{0}' can only be loaded from elements of type '{1}'",
							this.GetType().FullName, "UserDefined"));
			// Reset first so that properties missing from the element do not keep values from an
			// earlier load.
			this.Initialize();
			this.m_ElementName = element.Name;
			// Only the reference is read here; the web panel itself is resolved later by the
			// Gxobject getter. The default flag is queried under "gxobject" while the value is
			// stored under "gxobjectReference".
			this.m_GxobjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference");
			this.m_IsGxobjectDefault = element.Attributes.IsPropertyDefault("gxobject");
			this.m_Code = element.Attributes.GetPropertyValue<string>("code");
			this.m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
			this.m_Description = element.Attributes.GetPropertyValue<string>("description");
			this.m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			this.m_TitleAttReference = element.Attributes.GetPropertyValue<KBObjectReference>("titleAttReference");
			this.m_IsTitleAttDefault = element.Attributes.IsPropertyDefault("titleAtt");
			this.m_TitleValue = element.Attributes.GetPropertyValue<string>("titleValue");
			this.m_IsTitleValueDefault = element.Attributes.IsPropertyDefault("titleValue");
			this.m_IconReference = element.Attributes.GetPropertyValue<KBObjectReference>("iconReference");
			this.m_IsIconDefault = element.Attributes.IsPropertyDefault("icon");
			this.m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			this.m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
			this.m_CheckConditionInForEach = element.Attributes.GetPropertyValue<bool>("checkConditionInForEach");
			this.m_IsCheckConditionInForEachDefault = element.Attributes.IsPropertyDefault("checkConditionInForEach");
			this.m_Collapsible = element.Attributes.GetPropertyValue<bool>("collapsible");
			this.m_IsCollapsibleDefault = element.Attributes.IsPropertyDefault("collapsible");
			this.m_StartCollapsed = element.Attributes.GetPropertyValue<bool>("startCollapsed");
			this.m_IsStartCollapsedDefault = element.Attributes.IsPropertyDefault("startCollapsed");
			// Children are matched by name; a name other than the three below is ignored, and a
			// missing child leaves that property null from Initialize.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "arguments":
						{
							ArgumentsElement childElement = new ArgumentsElement();
							childElement.LoadFrom(child);
							this.Arguments = childElement;
							break;
						}
					case "GeneXus90ErrorToFixInConversion":
						{
							GeneXus90ErrorToFixInConversionElement childElement = new GeneXus90ErrorToFixInConversionElement();
							childElement.LoadFrom(child);
							this.GeneXus90ErrorToFixInConversion = childElement;
							break;
						}
					case "GeneXus90WaringInConversion":
						{
							GeneXus90WaringInConversionElement childElement = new GeneXus90WaringInConversionElement();
							childElement.LoadFrom(child);
							this.GeneXus90WaringInConversion = childElement;
							break;
						}
				}
			}

			// Runs after the main properties and children are loaded so the security and position
			// values come from the same element.
			this.OnLoadedFrom(element);
		}

		/// <summary>
		/// Reads each value through a shared property-definition instance that knows its attribute
		/// key; SaveTo writes none of these values back.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			HasSecurity = Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityProperty.Instance.GetValue(element.Attributes);
			EntityName = Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameProperty.Instance.GetValue(element.Attributes);
			TransactionName = Jalnora.SELDAZO.Common.PropertyDefinitions.TransactionNameProperty.Instance.GetValue(element.Attributes);
			// The stored value is cast to the common StandardActivityType enum.
			StandardActivityType = (StandardActivityType)Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityTypeProperty.Instance.GetValue(element.Attributes);
			UserActivity = Jalnora.SELDAZO.Common.PropertyDefinitions.ActivityNameProperty.Instance.GetValue(element.Attributes);
			ComponentPosition = ComponentPositionProperty.Instance.GetValue(element.Attributes);
		}

		/// <summary>
		/// INTERNAL: Copy all information to an element
		/// </summary>
		/// <remarks>
		/// This is an internal method. Do *not* use it.
		/// </remarks>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "UserDefined")
				throw new PatternInstanceException(string.Format(
							"Objects of class '{0}' can only be saved to elements of type '{1}'",
							this.GetType().FullName, "UserDefined"));
			// Clears the target element so nothing from a previous save survives; each attribute
			// and child is then written fresh.
			element.Initialize();
			// The flag is set silently for the duration of the save and removed at the end, after
			// the attributes and children are written.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// The reference, not the resolved object, is written, mirroring what LoadFrom reads.
			this.SaveAttribute(element, "gxobjectReference", m_GxobjectReference, m_IsGxobjectDefault);
			this.SaveAttribute(element, "code", m_Code, m_IsCodeDefault);
			this.SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			this.SaveAttribute(element, "titleAttReference", m_TitleAttReference, m_IsTitleAttDefault);
			this.SaveAttribute(element, "titleValue", m_TitleValue, m_IsTitleValueDefault);
			this.SaveAttribute(element, "iconReference", m_IconReference, m_IsIconDefault);
			this.SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);
			this.SaveAttribute(element, "checkConditionInForEach", m_CheckConditionInForEach, m_IsCheckConditionInForEachDefault);
			this.SaveAttribute(element, "collapsible", m_Collapsible, m_IsCollapsibleDefault);
			this.SaveAttribute(element, "startCollapsed", m_StartCollapsed, m_IsStartCollapsedDefault);
			// A child element is created only for sub-elements that exist, so a null Arguments
			// leaves no "arguments" child.
			if (this.m_Arguments != null)
			{
				PatternInstanceElement child = element.Children.AddNewElement("arguments");
				this.m_Arguments.SaveTo(child);
			}
			if (this.m_GeneXus90ErrorToFixInConversion != null)
			{
				PatternInstanceElement child = element.Children.AddNewElement("GeneXus90ErrorToFixInConversion");
				this.m_GeneXus90ErrorToFixInConversion.SaveTo(child);
			}
			if (this.m_GeneXus90WaringInConversion != null)
			{
				PatternInstanceElement child = element.Children.AddNewElement("GeneXus90WaringInConversion");
				this.m_GeneXus90WaringInConversion.SaveTo(child);
			}
			// Takes the path from the element just written, matching what LoadFrom does on
			// reading.
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		/// <summary>
		/// Writes a value only when it was set explicitly and is not null; for example an untouched
		/// Description is skipped, while a Code set to "" through the constructor is written.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!(isAttDefault || attValue == null))
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		// Clone method
		// Returns a copy of this object (a new element is initialized with the same property values)
		public UserDefinedElement Clone()
		{
			// Copies through the public setters, so every copied property is marked non-default in
			// the clone even if it was default here. Reading Gxobject, TitleAtt and Icon may
			// resolve references through this element's Instance. The clone has no Parent, and
			// Arguments and the two conversion elements are cloned via their own Clone methods.
			UserDefinedElement newElement = new UserDefinedElement();
			newElement.Gxobject = this.Gxobject;
			newElement.Code = this.Code;
			newElement.Description = this.Description;
			newElement.TitleAtt = this.TitleAtt;
			newElement.TitleValue = this.TitleValue;
			newElement.Icon = this.Icon;
			newElement.Condition = this.Condition;
			newElement.CheckConditionInForEach = this.CheckConditionInForEach;
			newElement.Collapsible = this.Collapsible;
			newElement.StartCollapsed = this.StartCollapsed;
			if (this.Arguments != null)
			{
				newElement.Arguments = this.Arguments.Clone();
			}
			if (this.GeneXus90ErrorToFixInConversion != null)
			{
				newElement.GeneXus90ErrorToFixInConversion = this.GeneXus90ErrorToFixInConversion.Clone();
			}
			if (this.GeneXus90WaringInConversion != null)
			{
				newElement.GeneXus90WaringInConversion = this.GeneXus90WaringInConversion.Clone();
			}
			return newElement;
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}


		/// <summary>
		/// Walks a child path one segment at a time. The first segment is split into a name and an
		/// index (the index is not used here) and removed from the caller's list before the rest is
		/// handed to the matching child. An empty path returns this element, a known child that is
		/// null returns null, and an unknown name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string name;
			int index;
			GarroTixInstance.ParseChildPath(path[0], out name, out index);
			path.RemoveAt(0);
			switch (name)
			{
				case "arguments":
					if (this.Arguments != null)
					{
						return this.Arguments.GetElement(path);
					}
					break;
				case "GeneXus90ErrorToFixInConversion":
					if (this.GeneXus90ErrorToFixInConversion != null)
					{
						return this.GeneXus90ErrorToFixInConversion.GetElement(path);
					}
					break;
				case "GeneXus90WaringInConversion":
					if (this.GeneXus90WaringInConversion != null)
					{
						return this.GeneXus90WaringInConversion.GetElement(path);
					}
					break;
				default:
					throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
			}
			return null;
		}

		#endregion // GarroTixInstanceElement Members
		/// <summary>
		/// Concatenating with "" turns a null Code into an empty string.
		/// </summary>
		public override string ToString()
		{
			return "" + this.Code;
		}

	}
}
