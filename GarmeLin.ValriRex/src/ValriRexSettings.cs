/*
 * Holds a pattern's settings as a tree of objects: a root with Template, Theme, Grid and Labels
 * children, plus a transaction-grid element whose values each carry a "still default" flag. The
 * root loads from and saves to a PatternInstanceElement of type "Config" and passes each named
 * child element to the matching child object. A static cache hands out one settings object per
 * model and can be reset. Parent links run from each child back to the root. GetElement follows a
 * slash-separated internal path from "Config" down through those children to find the object at a
 * given place.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Common;
using Artech.Common.Framework;
using Artech.Common.Properties;
using System.IO;
using System.Xml.Serialization;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;


namespace GarmeLin.ValriRex
{
	/// <summary>
	/// This class represents the settings used for the pattern.
	/// </summary>
	public class ValriRexSettings : ISavePatternSettings , IValriRexSettingsElement
	{
		// The settings element classes and the settings version adapter name their
		// elements and attributes through these; the element names are the ones LoadFrom and
		// SaveTo below use, the attribute names those of the properties they hold.
		public const string ELEMENT_Template = "Template";
		public const string ELEMENT_Theme = "Theme";
		public const string ELEMENT_Grid = "Grid";
		public const string ELEMENT_Labels = "Labels";
		public const string ELEMENT_Transaction = "Transaction";
		public const string ATT_RequiredRulesOnlyForWeb = "RequiredRulesOnlyForWeb";
		public const string ATT_GenerateAcceptRules = "GenerateAcceptRules";
		public const string ATT_DescriptionAttributeRequiredByDefault = "DescriptionAttributeRequiredByDefault";
		public const string ATT_RequiredMessage = "RequiredMessage";
		public const string ATT_RequiredSymbol = "RequiredSymbol";

		/// <summary>
		/// Specialises the shared settings cache by supplying its three hooks: the model property
		/// name it stores under, how to read the raw stored settings, and how to turn raw settings
		/// into a ValriRexSettings.
		/// </summary>
		private class ValriRexSettingsCache : PatternSettingsCache<ValriRexSettings>
		{
			/// <summary>
			/// Returns the Model extensibility name used in the Cache.
			/// </summary>
			/// <value></value>
			/// <returns></returns>
			public override string MODEL_CACHE_PROPERTY { get { return string.Format("Model::{0}::Settings", ValriRexPattern.Definition.Name); } }

			/// <summary>
			/// Returns the settings as stored in the model in this moment (not as in the Cache).
			/// </summary>
			/// <param name="model"></param>
			/// <returns></returns>
			public override PatternSettings GetPatternSettings(Artech.Architecture.Common.Objects.KBModel model)
			{
				// The stored settings are always read from the design model of the passed model's
				// KB, whatever model was passed in.
				K2BPattern.Pattern pattern = K2BPattern.TrnForm.Instance;
				return pattern.Get(model.KB.DesignModel);
			}

			/// <summary>
			/// Creates a new instance of the PatternSettings class based on the specified settings.
			/// </summary>
			/// <param name="patternSettings"></param>
			/// <returns></returns>
			public override ValriRexSettings CreatePatternSettingsInstance(PatternSettings patternSettings)
			{
				// Goes through the loading constructor, so the returned object is already filled
				// from patternSettings.
				return new ValriRexSettings(patternSettings);
			}

		}

		readonly KBModel m_Model;

		/// <summary>
		/// Stays "&lt;Unknown&gt;" until LoadFrom copies the name of the element it read.
		/// </summary>
		protected string m_ElementName;
		SettingsTemplateElement m_Template;
		SettingsThemeElement m_Theme;
		SettingsGridElement m_Grid;
		SettingsLabelsElement m_Labels;
		/// <summary>
		/// Set on every load and save from the element used, so it records where this object was
		/// last read or written.
		/// </summary>
		private string m_InternalPath;
		/// <summary>
		/// A single cache is shared by every instance; Get, ResetCache and Save all delegate to it,
		/// and Save hands the cache only the model, not this object.
		/// </summary>
		static readonly ValriRexSettingsCache m_instance = new ValriRexSettingsCache();
		public static ValriRexSettings Get(KBModel model)
		{
			return m_instance.Get(model);
		}
		public static void ResetCache(KBModel model)
		{
			m_instance.ResetCache(model);
		}
		public void Save(KBModel model)
		{
			m_instance.Save(model);
		}
		/// <summary>
		/// Matches a path segment of the form name or name[index], where the index is digits only;
		/// ParseChildPath reads both groups.
		/// </summary>
		static Regex ms_Regex = new Regex(@"(?<name>\w*)(\[(?<index>[0-9]+)\])?");

		/// <summary>
		/// Gives default settings: four fresh child elements, each with Parent pointing at this
		/// root.
		/// </summary>
		public ValriRexSettings(KBModel model)
		{
			m_Model = model;
			Initialize();
		}

		/// <summary>
		/// Initialize runs twice on this path, once through the chained constructor and again
		/// inside LoadFrom, so loading always starts from defaults.
		/// </summary>
		public ValriRexSettings(PatternSettings settings)
			: this(settings.Model)
		{
			LoadFrom(settings);
		}

		/// <summary>
		/// Resets to defaults. Setting Parent links each child back to this root so it can walk up
		/// the tree.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Template = new SettingsTemplateElement();
			m_Template.Parent = this;
			m_Theme = new SettingsThemeElement();
			m_Theme.Parent = this;
			m_Grid = new SettingsGridElement();
			m_Grid.Parent = this;
			m_Labels = new SettingsLabelsElement();
			m_Labels.Parent = this;
		}


		public KBModel Model
		{
			get { return m_Model; }
		}

		#region IValriRexSettingsElement implementation

		ValriRexSettings IValriRexSettingsElement.Settings
		{
			get { return this; }
		}

		/// <summary>
		/// A null parent marks the root, so any walk up the Parent chain ends here.
		/// </summary>
		IValriRexSettingsElement IValriRexSettingsElement.Parent
		{
			get { return null; }
		}

		#endregion

		internal string ElementName
		{
			get { return m_ElementName; }
		}
		
		public SettingsTemplateElement Template
		{
			get { return m_Template; }
			// Rejects null and reparents the new element, so an element taken from another
			// settings object ends up pointing at this root. Theme, Grid and Labels follow the
			// same pattern.
			set 
			{
				if(value == null)
					throw new ArgumentNullException("value");
				m_Template = value;
				m_Template.Parent = this;
			}
		}

		public SettingsThemeElement Theme
		{
			get { return m_Theme; }
			set 
			{
				if(value == null)
					throw new ArgumentNullException("value");
				m_Theme = value;
				m_Theme.Parent = this;
			}
		}

		public SettingsGridElement Grid
		{
			get { return m_Grid; }
			set 
			{
				if(value == null)
					throw new ArgumentNullException("value");
				m_Grid = value;
				m_Grid.Parent = this;
			}
		}

		public SettingsLabelsElement Labels
		{
			get { return m_Labels; }
			set 
			{
				if(value == null)
					throw new ArgumentNullException("value");
				m_Labels = value;
				m_Labels.Parent = this;
			}
		}

		/// <summary>
		/// Reads the root element of the settings' pattern part, starting again from defaults.
		/// </summary>
		void LoadFrom(PatternSettings settings)
		{
			Initialize();
			LoadFrom(settings.PatternPart.RootElement);
		}

		/// <summary>
		/// Writes into the root element of the given settings' pattern part.
		/// </summary>
		public void SaveTo(PatternSettings settings)
		{
			SaveTo(settings.PatternPart.RootElement);
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath=value; }
		}

		/// <summary>
		/// Accepts only an element of type "Config" and throws on anything else. Initialize runs
		/// first, so a child missing from the element keeps its default, and children with other
		/// names are ignored.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
            InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Config")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Config"));
			Initialize();

			m_ElementName = element.Name;

			foreach (PatternInstanceElement childElement in element.Children)
			{
				switch (childElement.Name)
				{
					case ("Template"):
						
						// Each child is loaded into a detached object and only then assigned
						// through the property, which also sets Parent. If its LoadFrom throws,
						// the default child from Initialize stays in place.
						SettingsTemplateElement template = new SettingsTemplateElement();
						template.LoadFrom(childElement);
						Template = template;
						break;
					case ("Theme"):
						
						SettingsThemeElement theme = new SettingsThemeElement();
						theme.LoadFrom(childElement);
						Theme = theme;
						break;
					case ("Grid"):
						
						SettingsGridElement grid = new SettingsGridElement();
						grid.LoadFrom(childElement);
						Grid = grid;
						break;
					case ("Labels"):
						
						SettingsLabelsElement labels = new SettingsLabelsElement();
						labels.LoadFrom(childElement);
						Labels = labels;
						break;
					default:
						break;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Config")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Config"));

			element.Initialize();

			if (m_Template != null)
			{
				// Each child element is looked up by the same name LoadFrom matches on, so a saved
				// tree loads back into the same four children.
				PatternInstanceElement templateElement = element.Children["Template"];
				m_Template.SaveTo(templateElement);
			}

			if (m_Theme != null)
			{
				PatternInstanceElement themeElement = element.Children["Theme"];
				m_Theme.SaveTo(themeElement);
			}

			if (m_Grid != null)
			{
				PatternInstanceElement gridElement = element.Children["Grid"];
				m_Grid.SaveTo(gridElement);
			}

			if (m_Labels != null)
			{
				PatternInstanceElement labelsElement = element.Children["Labels"];
				m_Labels.SaveTo(labelsElement);
			}
			 
		    // The path is taken from the element that was just written. The serializing marker is
		    // then reset on the root element.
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
		/// Each child is copied with its own Clone and assigned through the setters, so the copies
		/// point at the new root. The model is shared, while ElementName and InternalPath are not
		/// copied and stay "&lt;Unknown&gt;" and null.
		/// </summary>
		public ValriRexSettings Clone()
		{
			ValriRexSettings ret = new ValriRexSettings(Model);

			ret.Template = Template.Clone();
			ret.Theme = Theme.Clone();
			ret.Grid = Grid.Clone();
			ret.Labels = Labels.Clone();

			return ret;
		}

		#region IValriRexSettingsElement implementation

		IValriRexSettingsElement IValriRexSettingsElement.Clone()
		{
			return Clone();
		}

		#endregion

		/// <summary>
		/// Finds the settings object that matches element's place in the tree. Example:
		/// InternalPath "/Config/Grid" splits, with empty entries dropped, into ["Config","Grid"].
		/// The first entry must be "Config" or the method throws. After it is removed, ["Grid"]
		/// reaches Grid.GetElement with an empty list. A null result is returned as null, and a
		/// result of another type throws.
		/// </summary>
		public TElement GetElement<TElement>(PatternInstanceElement element)
			where TElement : class
		{
			if (element == null)
				throw new ArgumentNullException("element");

			string path = element.InternalPath;
			List<string> pathElements = new List<string>(path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));

			if (pathElements.Count < 1 || pathElements[0] != "Config")
			{
				throw new PatternInstanceException(string.Format("Element with path {0} not found in settings", element.Path));
			}

			pathElements.RemoveAt(0);

			object target = GetElement(pathElements);

			if (target != null && !(target is TElement))
				throw new PatternInstanceException(string.Format("Element with path {0} is not of type {1}", path, typeof(TElement).FullName));

			return target as TElement;
		}

		/// <summary>
		/// Turns a one-based index in the segment into a zero-based one. Example: "Grid[2]" gives
		/// name "Grid" and index 1, while "Grid" gives index 0. If the name group is empty, as in
		/// "[3]", the whole segment is kept as the name. An index too large for int fails TryParse
		/// and leaves 0.
		/// </summary>
		internal static void ParseChildPath(string childPath, out string childName, out int childIndex)
		{
			Match match = ms_Regex.Match(childPath);

			childName = childPath;
			if (match.Groups["name"].Length > 0)
				childName = match.Groups["name"].Value;

			childIndex = 0;
			if (match.Groups["index"].Length > 0)
			{
				int ind;
				if (int.TryParse(match.Groups["index"].Value, out ind))
					childIndex = ind - 1;
			}
		}
		
		/// <summary>
		/// Removes the first segment from the caller's list and hands the remaining list to the
		/// matching child, so the list is consumed as the walk goes down. An unknown name throws,
		/// and a null child gives null.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			string childName;
			int childIndex;
			ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);

			switch (childName)
			{
				case ("Template"):
					if (Template != null)
						return Template.GetElement(path);
					break;
				case ("Theme"):
					if (Theme != null)
						return Theme.GetElement(path);
					break;
				case ("Grid"):
					if (Grid != null)
						return Grid.GetElement(path);
					break;
				case ("Labels"):
					if (Labels != null)
						return Labels.GetElement(path);
					break;
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			}

			return null;
		}
		/// <summary>
		/// A fixed label, independent of the loaded values.
		/// </summary>
		public override string ToString()
		{
			return "Trn Form Configuration";
		}


	}

	/// <summary>
	/// For each grid value it keeps a flag telling whether the value is still its default. Setters
	/// clear the flag, LoadFrom copies it from the element, and SaveTo writes only values whose
	/// flag is cleared.
	/// </summary>
	public class SettingsTrnGridElement : IGridDisplaySettings , IValriRexSettingsElement
	{
		public string CustomRender { get { return string.Empty; } }
		#region Default attribute values 


        /// <summary>
        /// Its value is the same string Initialize uses as the default Page.
        /// </summary>
        public static class PageValue
        {
            public const string K2BPageRows = "K2BPage.Rows";
        }

			
		protected string m_ElementName;
		string m_BackColorStyle;
		bool m_IsBackColorStyleDefault;

		int m_CellSpacing;
		bool m_IsCellSpacingDefault;

		int m_CellPadding;
		bool m_IsCellPaddingDefault;

		string m_Page;
		bool m_IsPageDefault;

		bool m_DisplayPageCount;
		bool m_IsDisplayPageCountDefault;

		bool m_Scroll;
		bool m_IsScrollDefault;

		string m_Height;
		bool m_IsHeightDefault;

		string m_Width;
		bool m_IsWidthDefault;

		SettingsGridElement m_Parent;

		private string m_InternalPath;

		#endregion
		#region Constructor
		public SettingsTrnGridElement()
		{
			Initialize();
		}
		
		/// <summary>
		/// Every flag starts true, so a fresh element saves no attributes at all.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_BackColorStyle = "3";
			m_IsBackColorStyleDefault = true;
			m_CellSpacing = 0;
			m_IsCellSpacingDefault = true;
			m_CellPadding = 0;
			m_IsCellPaddingDefault = true;
			m_Page = "K2BPage.Rows" ;
			m_IsPageDefault = true;
			m_DisplayPageCount = true;
			m_IsDisplayPageCountDefault = true;
			m_Scroll = false;
			m_IsScrollDefault = true;
			m_Height = "150px";
			m_IsHeightDefault = true;
			m_Width = "100%";
			m_IsWidthDefault = true;
		}
		#endregion

		public ValriRexSettings Settings
		{
			// Walks up through the grid element to the root. Parent must be set first, or this
			// throws.
			get { return ((IValriRexSettingsElement)Parent).Settings; }
		}

		public SettingsGridElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		#region IValriRexSettingsElement implementation

		IValriRexSettingsElement IValriRexSettingsElement.Parent
		{
			get { return Parent; }
		}

		#endregion

		#region Properties
		internal string ElementName
		{
			get { return m_ElementName; }
		}
		
		/// <summary>
		/// Gets or sets the BackColorStyle property.<br/>
		/// </summary>
		public string BackColorStyle
		{
			get { return m_BackColorStyle; }
			// Any assignment, even of the current value, marks the value as non-default so SaveTo
			// will write it. The other setters behave the same way.
			set
			{
				m_BackColorStyle = value;
				m_IsBackColorStyleDefault = false;
			}
		}
 
		/// <summary>
		/// Gets or sets the CellSpacing property.<br/>
		/// </summary>
		public int CellSpacing
		{
			get { return m_CellSpacing; }
			set
			{
				m_CellSpacing = value;
				m_IsCellSpacingDefault = false;
			}
		}
 
		/// <summary>
		/// Gets or sets the CellPadding property.<br/>
		/// </summary>
		public int CellPadding
		{
			get { return m_CellPadding; }
			set
			{
				m_CellPadding = value;
				m_IsCellPaddingDefault = false;
			}
		}
 
		/// <summary>
		/// Gets or sets the Page property.<br/>
		/// </summary>
		public string Page
		{
			get { return m_Page; }
			set
			{
				m_Page = value;
				m_IsPageDefault = false;
			}
		}
 
		/// <summary>
		/// Gets or sets the DisplayPageCount property.<br/>
		/// </summary>
		public bool DisplayPageCount
		{
			get { return m_DisplayPageCount; }
			set
			{
				m_DisplayPageCount = value;
				m_IsDisplayPageCountDefault = false;
			}
		}
 
		/// <summary>
		/// Gets or sets the scroll property.<br/>
		/// </summary>
		public bool Scroll
		{
			get { return m_Scroll; }
			set
			{
				m_Scroll = value;
				m_IsScrollDefault = false;
			}
		}
 
		/// <summary>
		/// Gets or sets the height property.<br/>
		/// </summary>
		public string Height
		{
			get { return m_Height; }
			set
			{
				m_Height = value;
				m_IsHeightDefault = false;
			}
		}
 
		/// <summary>
		/// Gets or sets the width property.<br/>
		/// </summary>
		public string Width
		{
			get { return m_Width; }
			set
			{
				m_Width = value;
				m_IsWidthDefault = false;
			}
		}
 

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion
		#region Methods

		/// <summary>
		/// Accepts only elements of type "TrnGrid". Each value is read together with its default
		/// flag, so the flags after loading reflect what the element holds. The names "scroll",
		/// "height" and "width" are lower-case and must match those in SaveTo.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");


			if (element.Type != "TrnGrid")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "TrnGrid"));
			Initialize();

			m_ElementName = element.Name;

			m_BackColorStyle				 = element.Attributes.GetPropertyValue<string>("BackColorStyle");
			m_IsBackColorStyleDefault	  	 = element.Attributes.IsPropertyDefault("BackColorStyle");
			m_CellSpacing					 = element.Attributes.GetPropertyValue<int>("CellSpacing");
			m_IsCellSpacingDefault		  	 = element.Attributes.IsPropertyDefault("CellSpacing");
			m_CellPadding					 = element.Attributes.GetPropertyValue<int>("CellPadding");
			m_IsCellPaddingDefault		  	 = element.Attributes.IsPropertyDefault("CellPadding");
			m_Page							 = element.Attributes.GetPropertyValue<string>("Page");
			m_IsPageDefault				  	 = element.Attributes.IsPropertyDefault("Page");
			m_DisplayPageCount				 = element.Attributes.GetPropertyValue<bool>("DisplayPageCount");
			m_IsDisplayPageCountDefault   	 = element.Attributes.IsPropertyDefault("DisplayPageCount");
			m_Scroll						 = element.Attributes.GetPropertyValue<bool>("scroll");
			m_IsScrollDefault			  	 = element.Attributes.IsPropertyDefault("scroll");
			m_Height						 = element.Attributes.GetPropertyValue<string>("height");
			m_IsHeightDefault				 = element.Attributes.IsPropertyDefault("height");
			m_Width							 = element.Attributes.GetPropertyValue<string>("width");
			m_IsWidthDefault				 = element.Attributes.IsPropertyDefault("width");
		
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "TrnGrid")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "TrnGrid"));

			element.Initialize();
			// The serializing marker is set for the duration of the writes and reset at the end of
			// this method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			SaveAttribute(element, "BackColorStyle", m_BackColorStyle, m_IsBackColorStyleDefault);
			SaveAttribute(element, "CellSpacing", m_CellSpacing, m_IsCellSpacingDefault);
			SaveAttribute(element, "CellPadding", m_CellPadding, m_IsCellPaddingDefault);
			SaveAttribute(element, "Page", m_Page, m_IsPageDefault);
			SaveAttribute(element, "DisplayPageCount", m_DisplayPageCount, m_IsDisplayPageCountDefault);
			SaveAttribute(element, "scroll", m_Scroll, m_IsScrollDefault);
			SaveAttribute(element, "height", m_Height, m_IsHeightDefault);
			SaveAttribute(element, "width", m_Width, m_IsWidthDefault);
		
		    InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes a value only when its flag is cleared and it is not null. Example: after Height =
		/// null the flag is false, yet nothing is written for height.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies the values through the setters, so every value in the clone is flagged
		/// non-default even where the source still held its default, and the clone saves all
		/// non-null values. Parent and InternalPath are not copied.
		/// </summary>
		public SettingsTrnGridElement Clone()
		{
			SettingsTrnGridElement ret = new SettingsTrnGridElement ();

			ret.BackColorStyle = BackColorStyle;
			ret.CellSpacing = CellSpacing;
			ret.CellPadding = CellPadding;
			ret.Page = Page;
			ret.DisplayPageCount = DisplayPageCount;
			ret.Scroll = Scroll;
			ret.Height = Height;
			ret.Width = Width;
		
			return ret;
		}

		#region IValriRexSettingsElement implementation

		IValriRexSettingsElement IValriRexSettingsElement.Clone()
		{
			return Clone();
		}

		#endregion

		/// <summary>
		/// The grid is a leaf. An empty path returns this element, and any further segment throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			string childName = path[0];
			
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}
		public override string ToString()
		{
			return "TrnGrid";
		}
		#endregion
	}
}
