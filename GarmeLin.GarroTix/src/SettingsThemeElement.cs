/*
 * Groups five theme sub-elements (General, EntityManager, WorkWith, SubWorkWith and Transaction)
 * under a node of type "Theme", and keeps each child's Parent pointing back at this instance.
 * Initialize creates a fresh child of each kind. LoadFrom replaces only the children whose names
 * appear among the element's children. SaveTo writes each child into the element's child of the
 * same name. GetElement follows a list of path segments down into the matching child, and Clone
 * copies the theme by cloning each child.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	public class SettingsThemeElement : IGarroTixSettingsElement
	{
		protected string m_ElementName;
		
		/// <summary>
		/// None of these is null after construction, since Initialize fills all five and every
		/// setter rejects null.
		/// </summary>
		private SettingsGeneralThemeElement m_General;
		private SettingsEntityManagerThemeElement m_EntityManager;
		private SettingsWorkWithThemeElement m_WorkWith;
		private SettingsSubWorkWithThemeElement m_SubWorkWith;
		private SettingsTransactionThemeElement m_Transaction;

		private GarroTixSettings m_Parent;
		private string m_InternalPath;

		public SettingsThemeElement()
		{
			Initialize();
		}

		/// <summary>
		/// Runs from the constructor and at the start of LoadFrom, so a child missing from a loaded
		/// element keeps a fresh default instance. Parent and InternalPath are left as they are.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_General = new SettingsGeneralThemeElement();
			m_General.Parent = this;
			m_EntityManager = new SettingsEntityManagerThemeElement();
			m_EntityManager.Parent = this;
			m_WorkWith = new SettingsWorkWithThemeElement();
			m_WorkWith.Parent = this;
			m_SubWorkWith = new SettingsSubWorkWithThemeElement();
			m_SubWorkWith.Parent = this;
			m_Transaction = new SettingsTransactionThemeElement();
			m_Transaction.Parent = this;
		}

		public GarroTixSettings Settings
		{
			get
			{
				return ((IGarroTixSettingsElement)Parent).Settings;
			}
		}

		public GarroTixSettings Parent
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

		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		/// <summary>
		/// All five setters follow this rule: null raises ArgumentNullException, and the assigned
		/// child gets Parent = this. A child taken from another theme therefore ends up pointing at
		/// this one.
		/// </summary>
		public SettingsGeneralThemeElement General
		{
			get
			{
				return m_General;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_General = value;
				m_General.Parent = this;
			}
		}

		public SettingsEntityManagerThemeElement EntityManager
		{
			get
			{
				return m_EntityManager;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_EntityManager = value;
				m_EntityManager.Parent = this;
			}
		}

		public SettingsWorkWithThemeElement WorkWith
		{
			get
			{
				return m_WorkWith;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_WorkWith = value;
				m_WorkWith.Parent = this;
			}
		}

		public SettingsSubWorkWithThemeElement SubWorkWith
		{
			get
			{
				return m_SubWorkWith;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_SubWorkWith = value;
				m_SubWorkWith.Parent = this;
			}
		}

		public SettingsTransactionThemeElement Transaction
		{
			get
			{
				return m_Transaction;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Transaction = value;
				m_Transaction.Parent = this;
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

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// The type must match "Theme" exactly, or PatternInstanceException is raised.
			if (element.Type != "Theme")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Theme"));
			}

			Initialize();

			m_ElementName = element.Name;

			// Children are matched by Name, not Type. Unrecognised names are ignored, and when a
			// name repeats, the later child replaces the earlier one through the setter.
			foreach (PatternInstanceElement childElement in element.Children)
			{
				string childTypeName = childElement.Name;

				switch (childTypeName)
				{
					case "General":
						{
							SettingsGeneralThemeElement child = new SettingsGeneralThemeElement();
							// The child loads its own data first, and the setter then links its
							// Parent to this theme.
							child.LoadFrom(childElement);
							General = child;
							break;
						}
					case "EntityManager":
						{
							SettingsEntityManagerThemeElement child = new SettingsEntityManagerThemeElement();
							child.LoadFrom(childElement);
							EntityManager = child;
							break;
						}
					case "WorkWith":
						{
							SettingsWorkWithThemeElement child = new SettingsWorkWithThemeElement();
							child.LoadFrom(childElement);
							WorkWith = child;
							break;
						}
					case "SubWorkWith":
						{
							SettingsSubWorkWithThemeElement child = new SettingsSubWorkWithThemeElement();
							child.LoadFrom(childElement);
							SubWorkWith = child;
							break;
						}
					case "Transaction":
						{
							SettingsTransactionThemeElement child = new SettingsTransactionThemeElement();
							child.LoadFrom(childElement);
							Transaction = child;
							break;
						}
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Theme")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Theme"));
			}

			element.Initialize();

			// Each child is looked up in element.Children under its own name and saved there. The
			// null checks skip any child that is missing.
			if (m_General != null)
			{
				PatternInstanceElement childElement = element.Children["General"];
				m_General.SaveTo(childElement);
			}
			if (m_EntityManager != null)
			{
				PatternInstanceElement childElement = element.Children["EntityManager"];
				m_EntityManager.SaveTo(childElement);
			}
			if (m_WorkWith != null)
			{
				PatternInstanceElement childElement = element.Children["WorkWith"];
				m_WorkWith.SaveTo(childElement);
			}
			if (m_SubWorkWith != null)
			{
				PatternInstanceElement childElement = element.Children["SubWorkWith"];
				m_SubWorkWith.SaveTo(childElement);
			}
			if (m_Transaction != null)
			{
				PatternInstanceElement childElement = element.Children["Transaction"];
				m_Transaction.SaveTo(childElement);
			}

			InternalPath = element.InternalPath;
			// Clears the PatternInstanceElementIsSerializing marker on the theme element's
			// attributes after all children have been saved.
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
		/// Each child is cloned and then assigned through its setter, so the copies point at the
		/// new theme. Element name, Parent and InternalPath are not copied.
		/// </summary>
		public SettingsThemeElement Clone()
		{
			return new SettingsThemeElement
			{
				General = General.Clone(),
				EntityManager = EntityManager.Clone(),
				WorkWith = WorkWith.Clone(),
				SubWorkWith = SubWorkWith.Clone(),
				Transaction = Transaction.Clone()
			};
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Takes the first segment, splits it with ParseChildPath and removes it from the caller's
		/// list before passing the rest to the named child. The parsed index is not used here. For
		/// example, ["WorkWith", "X"] becomes WorkWith.GetElement(["X"]). An unknown name throws,
		/// while a known name whose child is null returns null.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string childName;
			int index;

			GarroTixSettings.ParseChildPath(path[0], out childName, out index);
			path.RemoveAt(0);

			switch (childName)
			{
				case "General":
					if (General != null)
					{
						return General.GetElement(path);
					}
					break;
				case "EntityManager":
					if (EntityManager != null)
					{
						return EntityManager.GetElement(path);
					}
					break;
				case "WorkWith":
					if (WorkWith != null)
					{
						return WorkWith.GetElement(path);
					}
					break;
				case "SubWorkWith":
					if (SubWorkWith != null)
					{
						return SubWorkWith.GetElement(path);
					}
					break;
				case "Transaction":
					if (Transaction != null)
					{
						return Transaction.GetElement(path);
					}
					break;
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			}
			return null;
		}

		public override string ToString()
		{
			return "Theme";
		}
	}
}
