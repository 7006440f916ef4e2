/*
 * Lets a menu splice in the items of another menu: either another pattern instance (Object) or a
 * static procedure. GetMenuCode emits code text that calls the chosen procedure and adds each
 * returned item to the current level's collection. GetIncludedMenuLoadVariables supplies the two
 * variables that code uses, and GetSecurityCode contributes nothing. Object and
 * StaticMenuLoadProcedure are kept as KBObjectReference values and resolved lazily against the
 * owning instance's model, so Parent must be set before they are read. LoadFrom and SaveTo persist
 * only the two references and the extra properties.
 */
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SELDAZO.Patterns.FendaVio
{
	public class IncludedMenuElement : MenuNode, IFendaVioInstanceElement
	{

		protected string m_ElementName;
		protected IDictionary<string, object> m_XProperties;
		private PatternInstance m_Object;
		private KBObjectReference m_ObjectReference;
		private bool m_IsObjectDefault;
		private Procedure m_StaticMenuLoadProcedure;
		private KBObjectReference m_StaticMenuLoadProcedureReference;
		private bool m_IsStaticMenuLoadProcedureDefault;

		/// <summary>
		/// With Object set, it is loaded as a FendaVioInstance and menuProcedure decides whether it
		/// has a procedure and names it. That name is resolved in the model, and a missing name or
		/// a negative answer adds an error to the output and returns an empty string. Without
		/// Object, the static procedure is used with no collection suffix. If menuProcedure reports
		/// no procedure, or none is set, the method silently returns an empty string.
		/// </summary>
		public override string GetMenuCode(int currentLevel, MenuProcedure menuProcedure)
		{
			//Gets the menu code for the menu instance. It calls to indicated menu procedure
			string menuLevelString = "&MenuLevel" + currentLevel.ToString();
			// Level 0 targets "&MenuLevel0" itself, while level 2 targets "&MenuLevel2.Items".
			if (currentLevel > 0) menuLevelString += ".Items";
			StringBuilder sb = new StringBuilder();
			if (Object != null)
			{
				FendaVioInstance instance = FendaVioInstance.Load(Object);
				if (menuProcedure.HasProcedureToCall(instance))
				{
					Procedure procedure = Procedure.Get(Instance.Model, new QualifiedName(menuProcedure.GetIncludedMenuProcedureToCall(instance)));
					if (procedure != null)
					{
						CallRelatedProcedure(procedure, menuLevelString, menuProcedure.IncludedMenuCollectionLevel(), sb);
					}
					else
					{
						// Raised when the name given by menuProcedure does not resolve to a
						// procedure in this instance's model.
						CommonServices.Output.Add(new OutputError(string.Format(Messages.IncludedMenuNotCalledUntilInstanceApplied, instance.Name, Instance.Name), MessageLevel.Error));
					}
				}
				else
				{
					CommonServices.Output.Add(new OutputError(string.Format(Messages.IncludedMenuNotCalledBecausePropertyFalse, instance.Name, menuProcedure.GetHasProcedurePropertyName(), instance.Name), MessageLevel.Error));
				}
			}
			else
			{
				if (menuProcedure.HasProcedureToCall())
				{
					Procedure procedure = StaticMenuLoadProcedure;
					if (procedure != null)
					{
						CallRelatedProcedure(procedure, menuLevelString, "", sb);
					}
				}
			}

			return sb.ToString();
		}
		/// <summary>
		/// Appends four lines of code. The first calls the procedure's qualified name with
		/// &amp;IncludedMenuVariable. Then a For loop over that variable plus the collection-level
		/// suffix adds each &amp;IncludedMenuItemVariable to the target. For example, target
		/// "&amp;MenuLevel1.Items" with an empty suffix yields
		/// "...Call(&amp;IncludedMenuVariable)", "For &amp;IncludedMenuItemVariable in
		/// &amp;IncludedMenuVariable", "&amp;MenuLevel1.Items.Add(&amp;IncludedMenuItemVariable)",
		/// "EndFor".
		/// </summary>
		protected void CallRelatedProcedure(Procedure relatedProcedure, string menuLevelString, string includedMenuCollectionLevel, StringBuilder sb)
		{
			sb.AppendLine(relatedProcedure.QualifiedName + ".Call(&IncludedMenuVariable)");
			sb.AppendLine("For &IncludedMenuItemVariable in &IncludedMenuVariable" + includedMenuCollectionLevel);
			sb.AppendLine(menuLevelString + ".Add(&IncludedMenuItemVariable)");
			sb.AppendLine("EndFor");
		}
		/// <summary>
		/// Contributes no security code or subroutine and returns the index unchanged, so the next
		/// node continues numbering from the same value.
		/// </summary>
		public override int GetSecurityCode(out string securityCode, out string securitySubroutine, int currentSecurityIndex, BaseCollection<string> allSubroutines)
		{
			securityCode = string.Empty;
			securitySubroutine = string.Empty;
			return currentSecurityIndex;
		}
		/// <summary>
		/// Object takes precedence: when it is set, the static procedure is not checked, and the
		/// only rejection is an instance with the same name as the owning one.
		/// </summary>
		internal bool IsValidMenuObject(out string errorMessage)
		{
			errorMessage = string.Empty;
			if (Object != null)
			{
				if (Object.Name == Instance.Name)
				{
					errorMessage = "Instance " + Object.Name + " cannot be used as include in menu because it is the same instance that is being used. ";
					return false; 
				}
				else
				{
					return true;
				}
			}
			else if (StaticMenuLoadProcedure == null)
			{
				errorMessage = "Included  menu must have an instance or a static procedure. Please set one of them.";
				return false;
			}
			else
			{
				// With only a procedure set, the result is true when any of its signatures has
				// exactly one parameter.
				errorMessage = "The procedure " + StaticMenuLoadProcedure.Name + " cannot be invoked by this instance beause its signature must contain a single parameter of type \"SELDAZOMultiLevelMenu\"";
				return StaticMenuLoadProcedure.GetSignatures().Any(sig => sig.ParametersCount == 1);
			}
		}



		/// <summary>
		/// Each variable is added only if its name is absent, so several included menus in one
		/// procedure share a single pair. Their SDT types come from menuProcedure.
		/// </summary>
		internal static void GetIncludedMenuLoadVariables(Dictionary<string, string> menuVariables, MenuProcedure menuProcedure)
		{
			if (!menuVariables.ContainsKey("IncludedMenuItemVariable"))
				menuVariables.Add("IncludedMenuItemVariable", Variables.Sdt("IncludedMenuItemVariable", menuProcedure.IncludedMenuItemVariableBasedOn()));
			if (!menuVariables.ContainsKey("IncludedMenuVariable"))
				menuVariables.Add("IncludedMenuVariable", Variables.Sdt("IncludedMenuVariable", menuProcedure.IncludedMenuVariableBasedOn()));
		}

		public IncludedMenuElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_XProperties = new Dictionary<string, object>();
			m_Object = null;
			m_ObjectReference = null;
			m_IsObjectDefault = true;
			m_StaticMenuLoadProcedure = null;
			m_StaticMenuLoadProcedureReference = null;
			m_IsStaticMenuLoadProcedureDefault = true;
		}
		public FendaVioInstance Instance
		{
			get { return Parent.Instance; }
		}
		private IFendaVioInstanceElement m_Parent;
		public IFendaVioInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		IFendaVioInstanceElement IFendaVioInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		public void SetPropertyValue(string name, object val)
		{
			m_XProperties[name] = val;
		}

		public Boolean TryGetPropertyValue(string name, out object val)
		{
			return m_XProperties.TryGetValue(name, out val);
		}
		#region Properties

		/// <summary>
		/// The first read after loading resolves the reference against Instance.Model and caches
		/// it. The setter keeps object and reference in step and marks the value non-default.
		/// </summary>
		public PatternInstance Object
		{
			get
			{
				if (m_Object == null && m_ObjectReference != null)
				{
					m_Object = (PatternInstance)m_ObjectReference.GetKBObject(Instance.Model);
				}
				return m_Object;
			}
			set
			{
				m_Object = value;
				m_ObjectReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsObjectDefault = false;
			}
		}

		public string ObjectName
		{
			get
			{
				return (Object != null) ? Object.Name : null;
			}
		}

		/// <summary>
		/// Works like Object: it is resolved lazily from its reference, and the setter syncs the
		/// reference and clears the default flag.
		/// </summary>
		public Procedure StaticMenuLoadProcedure
		{
			get
			{
				if (m_StaticMenuLoadProcedure == null && m_StaticMenuLoadProcedureReference != null)
				{
					m_StaticMenuLoadProcedure = (Procedure)m_StaticMenuLoadProcedureReference.GetKBObject(Instance.Model);
				}
				return m_StaticMenuLoadProcedure;
			}
			set
			{
				m_StaticMenuLoadProcedure = value;
				m_StaticMenuLoadProcedureReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsStaticMenuLoadProcedureDefault = false;
			}
		}

		public string StaticMenuLoadProcedureName
		{
			get
			{
				return (StaticMenuLoadProcedure != null) ? StaticMenuLoadProcedure.Name : null;
			}
		}

		private string m_InternalPath;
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
		/// Only the references are read, and Initialize has cleared the resolved objects, so they
		/// are fetched on first access. The default flags are read from the "object" and
		/// "staticMenuLoadProcedure" names, while the values come from the "...Reference" names.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "IncludedMenu")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "IncludedMenu"));

			Initialize();

			m_ElementName = element.Name;

			m_ObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("objectReference");
			m_IsObjectDefault = element.Attributes.IsPropertyDefault("object");
			m_StaticMenuLoadProcedureReference = element.Attributes.GetPropertyValue<KBObjectReference>("staticMenuLoadProcedureReference");
			m_IsStaticMenuLoadProcedureDefault = element.Attributes.IsPropertyDefault("staticMenuLoadProcedure");
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "IncludedMenu")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "IncludedMenu"));

			element.Initialize();

			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			foreach (KeyValuePair<string, object> kvp in m_XProperties)
				SaveAttribute(element, kvp.Key, kvp.Value, false);

			// The references are saved, not the resolved objects.
			SaveAttribute(element, "objectReference", m_ObjectReference, m_IsObjectDefault);
			SaveAttribute(element, "staticMenuLoadProcedureReference", m_StaticMenuLoadProcedureReference, m_IsStaticMenuLoadProcedureDefault);
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Copying through the setters resolves both references on the source, which needs its
		/// Parent, and marks both values non-default in the clone. Extra properties and the element
		/// name are not copied.
		/// </summary>
		public IncludedMenuElement Clone()
		{
			return new IncludedMenuElement()
			{
				Object = this.Object,
				StaticMenuLoadProcedure = this.StaticMenuLoadProcedure
			};
		}
		IFendaVioInstanceElement IFendaVioInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// This element has no children, so only an empty path succeeds and any other segment
		/// throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName = path[0];


			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}

		#endregion
		/// <summary>
		/// When only a static procedure is set, ObjectName is null and the text ends after the
		/// dash.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "Included menu - {0}", ObjectName);
		}
	}
}
