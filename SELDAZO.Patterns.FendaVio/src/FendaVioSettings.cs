/*
 * Holds the pattern's model-wide configuration: two boolean options, each paired with a flag
 * saying whether it still has its default, and an Objects child element. A private cache subclass
 * builds one object per model from the stored settings, and the static Get, ResetCache and Save
 * all go through that single cache. Loading reads attribute values and their default flags from a
 * Config element. Saving writes back only values that are not default, so untouched options stay
 * absent from the element. GetElement maps an element path under Config onto the matching child
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using System.Text.RegularExpressions;

namespace SELDAZO.Patterns.FendaVio
{
	public class FendaVioSettings : ISavePatternSettings, IFendaVioSettingsElement
	{
		#region Static
		/// <summary>
		/// Tells the shared settings cache which model property holds the cached object, where the
		/// stored settings come from and how to wrap them.
		/// </summary>
		private class FendaVioSettingsCache : PatternSettingsCache<FendaVioSettings>
		{
			public override string MODEL_CACHE_PROPERTY
			{
				get
				{
					// The key includes the pattern definition name, so this pattern gets its own
					// cache slot on the model.
					return string.Format("Model::{0}::Settings", FendaVioMakerPattern.Definition.Name);
				}
			}

			public override PatternSettings GetPatternSettings(KBModel model)
			{
				// Stored settings are read from the KB's design model, not from the model passed
				// in.
				return K2BPattern.Menu.Instance.Get(model.KB.DesignModel);
			}

			public override FendaVioSettings CreatePatternSettingsInstance(PatternSettings patternSettings)
			{
				return new FendaVioSettings(patternSettings);
			}
		}

		private static readonly FendaVioSettingsCache m_instance = new FendaVioSettingsCache();

		public static FendaVioSettings Get(KBModel model)
		{
			return m_instance.Get(model);
		}

		public static void ResetCache(KBModel model)
		{
			m_instance.ResetCache(model);
		}

		/// <summary>
		/// Delegates to the shared cache with the given model; this object's own fields are not
		/// passed to the call.
		/// </summary>
		public void Save(KBModel model)
		{
			m_instance.Save(model);
		}
		
		#endregion

		private readonly KBModel m_Model;
		
		// Element: Config 
		protected string m_ElementName;
		
		// Attributes of Element Config
		protected IDictionary<string, object> m_XProperties;
		
		// Attribute GenerateStaticLoadMenuProcedure 
		private bool m_GenerateStaticLoadMenuProcedure;
		/// <summary>
		/// True while the option has its default value; the setter clears it, and LoadFrom copies
		/// it from the element.
		/// </summary>
		private bool m_IsGenerateStaticLoadMenuProcedureDefault;
		
		// Attribute GenerateInitializationProcedure 
		private bool m_GenerateInitializationProcedure;
		private bool m_IsGenerateInitializationProcedureDefault;
		
		// Child Objects 
		private SettingsObjectsElement m_Objects;
		
		private string m_InternalPath;

		public FendaVioSettings(KBModel model)
		{
			m_Model = model;
			Initialize();
		}

		public FendaVioSettings(PatternSettings settings) : this(settings.Model)
		{
			LoadFrom(settings);
		}

		/// <summary>
		/// Both options start as true and flagged default, and Objects starts empty with its parent
		/// set here.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			
			m_XProperties = new Dictionary<string, object>();
			
			m_GenerateStaticLoadMenuProcedure = true;
			m_IsGenerateStaticLoadMenuProcedureDefault = true;
			
			m_GenerateInitializationProcedure = true;
			m_IsGenerateInitializationProcedureDefault = true;
			
			m_Objects = new SettingsObjectsElement();
			m_Objects.Parent = this;
		}

		public KBModel Model
		{
			get
			{
				return m_Model;
			}
		}

		FendaVioSettings IFendaVioSettingsElement.Settings
		{
			get
			{
				return this;
			}
		}

		IFendaVioSettingsElement IFendaVioSettingsElement.Parent
		{
			get
			{
				return null;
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

		public bool TryGetPropertyValue(string name, out object val)
		{
			return m_XProperties.TryGetValue(name, out val);
		}

		public bool GenerateStaticLoadMenuProcedure
		{
			get
			{
				return m_GenerateStaticLoadMenuProcedure;
			}
			set
			{
				m_GenerateStaticLoadMenuProcedure = value;
				// Any assignment, even of the same value, marks the option as explicitly set, so
				// SaveTo will write it.
				m_IsGenerateStaticLoadMenuProcedureDefault = false;
			}
		}

		public bool GenerateInitializationProcedure
		{
			get
			{
				return m_GenerateInitializationProcedure;
			}
			set
			{
				m_GenerateInitializationProcedure = value;
				m_IsGenerateInitializationProcedureDefault = false;
			}
		}

		public SettingsObjectsElement Objects
		{
			get
			{
				return m_Objects;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				m_Objects = value;
				// The parent link lets the child reach the settings root through
				// IFendaVioSettingsElement.
				m_Objects.Parent = this;
			}
		}

		private void LoadFrom(PatternSettings settings)
		{
			Initialize();
			LoadFrom(settings.PatternPart.RootElement);
		}

		public void SaveTo(PatternSettings settings)
		{
			SaveTo(settings.PatternPart.RootElement);
		}	
		
		/// <summary>
		/// Gets the Settings element internal path (e.g. "Settings/Element[@Name='Config'][@Type='Config']")
		/// </summary>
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
		/// Accepts only a Config element. Each option's value and default flag come from the
		/// element's attributes, and the last child named Objects replaces the empty one; other
		/// children are ignored.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Config")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Config"));
			
			Initialize();
			m_ElementName = element.Name;
			
			//Getting Attribute GenerateStaticLoadMenuProcedure
			m_GenerateStaticLoadMenuProcedure = element.Attributes.GetPropertyValue<bool>("GenerateStaticLoadMenuProcedure");
			//Getting Attribute GenerateStaticLoadMenuProcedure is Default
			m_IsGenerateStaticLoadMenuProcedureDefault = element.Attributes.IsPropertyDefault("GenerateStaticLoadMenuProcedure");
			
			//Getting Attribute GenerateInitializationProcedure
			m_GenerateInitializationProcedure = element.Attributes.GetPropertyValue<bool>("GenerateInitializationProcedure");
			//Getting Attribute GenerateInitializationProcedure is Default
			m_IsGenerateInitializationProcedureDefault = element.Attributes.IsPropertyDefault("GenerateInitializationProcedure");
			
			foreach (PatternInstanceElement child in element.Children)
			{
				if(child.Name == "Objects")
				{
					var newChild = new SettingsObjectsElement();
					newChild.LoadFrom(child);
					Objects = newChild;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Config")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Config"));
			
			element.Initialize();
			// The serializing marker is set before any attribute writes and removed once the save
			// is done.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Extra properties are always written, since they are passed as non-default.
			foreach(KeyValuePair<string, object> kv in m_XProperties)
			{
				SaveAttribute(element, kv.Key, kv.Value, false);
			}
			//Attributes
			SaveAttribute(element, "GenerateStaticLoadMenuProcedure", m_GenerateStaticLoadMenuProcedure, m_IsGenerateStaticLoadMenuProcedureDefault);
			// Options are written only when not default, so an option loaded as default is left
			// out of the freshly initialized element.
			SaveAttribute(element, "GenerateInitializationProcedure", m_GenerateInitializationProcedure, m_IsGenerateInitializationProcedureDefault);
			
			//Child Elements
			if (m_Objects != null)
			{
				//Objects
				var objectsChild = element.Children["Objects"];
				m_Objects.SaveTo(objectsChild);
			}
			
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

		public FendaVioSettings Clone()
		{
			// Values go through the setters, so both options on the copy count as explicitly set
			// and SaveTo writes them even if they were default on the source.
			return new FendaVioSettings(Model)
   			{
				GenerateStaticLoadMenuProcedure = GenerateStaticLoadMenuProcedure, 
				GenerateInitializationProcedure = GenerateInitializationProcedure, 
				Objects = Objects.Clone()
			};
		}

		IFendaVioSettingsElement IFendaVioSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// The path must begin with a Config segment; the remaining segments are resolved by
		/// GetElement, and a non-null result of another type throws.
		/// </summary>
		public TElement GetElement<TElement>(PatternInstanceElement element)
			where TElement: class
		{
			if (element == null)
				throw new ArgumentNullException("element");

			string path = element.InternalPath;
			List<string> parts = new List<string>(path.Split(new char[] {'/'}, StringSplitOptions.RemoveEmptyEntries));
			if (parts.Count < 1 || parts[0] != "Config")
				throw new PatternInstanceException(string.Format("Element with path {0} not found in settings", element.Path));
			parts.RemoveAt(0);
			object retObj = GetElement(parts);
			if (retObj != null && !(retObj is TElement))
				throw new PatternInstanceException(string.Format("Element with path {0} is not of type {1}", path, typeof(TElement).FullName));
			return (TElement)retObj;
		}

		static Regex ms_Regex = new Regex(@"(?<name>\w*)(\[(?<index>[0-9]+)\])?");

		/// <summary>
		/// Parses segments as on the instance side: "Objects[2]" gives name "Objects" and index 1.
		/// </summary>
		internal static void ParseChildPath(string childPath, out string childName, out int childIndex)
		{
			Match m = ms_Regex.Match(childPath);
			childName = childPath;
			if (m.Groups["name"].Length > 0)
				childName = m.Groups["name"].Value;
			childIndex = 0;
			if (m.Groups["index"].Length > 0 && int.TryParse(m.Groups["index"].Value, out childIndex))
				childIndex--;
		}

		/// <summary>
		/// Consumes segments in place; an empty list returns this object, and only Objects is
		/// recognised at this level.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName;
			int childIndex;
			ParseChildPath(path[0], out childName, out childIndex) ;
			path.RemoveAt(0);

			if(childName == "Objects")
			{
				if (Objects != null)
					return Objects.GetElement(path);
				
				return null;
			}
			
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}


		public override string ToString()
		{
			// Not localizable
			return "FendaVio Configuration";
		}

	}
}
