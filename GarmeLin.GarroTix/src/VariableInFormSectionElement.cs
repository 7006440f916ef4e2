/*
 * Wraps one "VariableInFormSection" node of a pattern instance as a typed object: it pairs each
 * form-field setting with a flag recording whether the value is still the default, and holds up to
 * four child elements. LoadFrom fills the fields and children from a PatternInstanceElement, and
 * SaveTo writes them back, emitting only the settings whose flag was cleared. Every property
 * setter clears its flag, so assigning a value, even the same one as the default, turns it into an
 * explicit setting on the next save. Instance and the lazily resolved BasedOn object are reached
 * through the Parent chain, so the element must be attached before those are read. The overrides
 * near the end expose the same values through the CommonVariableInFormSection base for shared
 * layout code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;

namespace GarmeLin.GarroTix
{
  /// <summary>
  /// Class to access element "VariableInFormSection" from pattern instances.
  /// </summary>
  public class VariableInFormSectionElement : CommonVariableInFormSection, IGarroTixInstanceElement
  {
    // Attributes
    protected             string                      m_ElementName;
    /// <summary>
    /// Each value field below is paired with an m_Is...Default flag; the flag is true until a
    /// setter runs or LoadFrom reads a non-default attribute, and SaveAttribute skips any value
    /// whose flag is true.
    /// </summary>
    private               string                      m_Name;
    private               bool                        m_IsNameDefault;
    /// <summary>
    /// Cached resolved object; it stays null after loading and is filled on the first read of
    /// BasedOn from m_BasedOnReference.
    /// </summary>
    private               KBObject                    m_BasedOn;
    /// <summary>
    /// Persisted form of BasedOn; this reference, not the object, is what LoadFrom reads and SaveTo
    /// writes.
    /// </summary>
    private               KBObjectReference           m_BasedOnReference;
    private               bool                        m_IsBasedOnDefault;
    private               string                      m_Description;
    private               bool                        m_IsDescriptionDefault;
    private               bool                        m_Visible;
    private               bool                        m_IsVisibleDefault;
    private               bool                        m_ReadOnly;
    private               bool                        m_IsReadOnlyDefault;
    private               string                      m_InviteMessage;
    private               bool                        m_IsInviteMessageDefault;
    private               string                      m_Tooltip;
    private               bool                        m_IsTooltipDefault;
    private               string                      m_LeftText;
    private               bool                        m_IsLeftTextDefault;
    private               string                      m_RightText;
    private               bool                        m_IsRightTextDefault;
    private               string                      m_ContextualHelpValue;
    private               bool                        m_IsContextualHelpValueDefault;
    private               string                      m_AlternateText;
    private               bool                        m_IsAlternateTextDefault;
    private               string                      m_Format;
    private               bool                        m_IsFormatDefault;
    private               int                         m_MaxNumbersOfLines;
    private               bool                        m_IsMaxNumbersOfLinesDefault;
    private               string                      m_OnStartValue;
    private               bool                        m_IsOnStartValueDefault;
    private               string                      m_OnRefreshValue;
    private               bool                        m_IsOnRefreshValueDefault;
    private               string                      m_OnLoadValue;
    private               bool                        m_IsOnLoadValueDefault;
    private               bool                        m_DatePicker;
    private               bool                        m_IsDatePickerDefault;
    private               bool                        m_DisplayFlat;
    private               bool                        m_IsDisplayFlatDefault;
    private               string                      m_ThemeClass;
    private               bool                        m_IsThemeClassDefault;
    private               string                      m_DescriptionThemeClass;
    private               bool                        m_IsDescriptionThemeClassDefault;

    // Children
    private               LinkElement                    m_Link;
    private               PopOverElement                 m_PopOver;
    private               ControlInfoElement             m_ControlInfo;
    private               PromptInItemElement            m_Prompt;

    // Parent
    private               IGarroTixInstanceElement         m_Parent;

    // InternalPath
    private               string                      m_InternalPath;

    #region Constructors

    /// <summary>
    /// Starts with every value at its default and every default flag set.
    /// </summary>
    public VariableInFormSectionElement()
    {
      Initialize();
    }

    /// <summary>
    /// Goes through the Name setter, so m_IsNameDefault becomes false and the name is saved even if
    /// it is empty.
    /// </summary>
    public VariableInFormSectionElement(string name)
    {
      Initialize();
      this.Name     = name;
    }

    /// <summary>
    /// Resets every field to its default and every default flag to true; LoadFrom calls it first so
    /// no value from an earlier load survives. Parent and InternalPath are not touched here.
    /// </summary>
    public void Initialize()
    {
		m_ElementName                   = "<Unknown>";
		m_Name                          = "";
		m_IsNameDefault                 = true;
		m_BasedOn                       = null;
		m_BasedOnReference              = null;
		m_IsBasedOnDefault              = true;
		m_Description                   = "";
		m_IsDescriptionDefault          = true;
		m_Visible                       = true;
		m_IsVisibleDefault              = true;
		// ReadOnly starts as true, unlike Visible's companions DatePicker and DisplayFlat, which
		// start as false.
		m_ReadOnly                      = true;
		m_IsReadOnlyDefault             = true;
		m_InviteMessage                 = "";
		m_IsInviteMessageDefault        = true;
		m_Tooltip                       = "";
		m_IsTooltipDefault              = true;
		m_LeftText                      = "";
		m_IsLeftTextDefault             = true;
		m_RightText                     = "";
		m_IsRightTextDefault            = true;
		m_ContextualHelpValue           = "";
		m_IsContextualHelpValueDefault  = true;
		m_AlternateText                 = "";
		m_IsAlternateTextDefault        = true;
		// Same text as FormatValue.Default at the end of the class.
		m_Format                        = @"<default>";
		m_IsFormatDefault               = true;
		// Zero is the starting value of the line limit; what zero means to the renderer is decided
		// outside this class.
		m_MaxNumbersOfLines             = 0;
		m_IsMaxNumbersOfLinesDefault    = true;
		m_OnStartValue                  = "";
		m_IsOnStartValueDefault         = true;
		m_OnRefreshValue                = "";
		m_IsOnRefreshValueDefault       = true;
		m_OnLoadValue                   = "";
		m_IsOnLoadValueDefault          = true;
		m_DatePicker                    = false;
		m_IsDatePickerDefault           = true;
		m_DisplayFlat                   = false;
		m_IsDisplayFlatDefault          = true;
		m_ThemeClass                    = "";
		m_IsThemeClassDefault           = true;
		m_DescriptionThemeClass         = "";
		m_IsDescriptionThemeClassDefault= true;

		// Clearing the children here means a reload starts with none, so a child missing from the
		// new element stays null.
		m_Link                          = null;
		m_PopOver                       = null;
		m_ControlInfo                   = null;
		m_Prompt                        = null;
	  
    }

    #endregion
    #region UDM Methods

    /// <summary>
    /// Forwards to the parent's Instance; with no parent set, this access throws
    /// NullReferenceException.
    /// </summary>
    public GarroTixInstance Instance
    {
      get { return this.Parent.Instance;}
    }

    /// <summary>
    /// Unlike the public Instance, this uses the null-conditional operator, so a missing parent
    /// yields null instead of throwing.
    /// </summary>
    IK2BInstance IK2BInstanceElement.Instance
    {
      get { return ((IK2BInstanceElement) (this.Parent))?.Instance;}
    }

    /// <summary>
    /// The double cast through object compiles for any reference type; if the instance is not a
    /// TData, the cast throws InvalidCastException at run time.
    /// </summary>
    public TData GetInstance<TData>() where TData : class
    {
      return (TData) (object) this.Instance;
    }

    public IGarroTixInstanceElement Parent
    {
      get { return this.m_Parent;}
      // Internal setter: code outside the assembly can read the parent but only the child-setters
      // here and the owning code can attach it.
      internal set { this.m_Parent = value;}
    }

    IGarroTixInstanceElement IGarroTixInstanceElement.Parent
    {
      get { return this.Parent;}
    }

    IK2BInstanceElement IK2BInstanceElement.Parent
    {
      get { return this.Parent;}
    }

    IK2BInstanceElement IK2BInstanceElement.Clone()
    {
      return Clone();
    }

    /// <summary>
    /// The element's node name captured by LoadFrom; it reads "&lt;Unknown&gt;" for elements that
    /// were never loaded, including clones.
    /// </summary>
    internal string ElementName
    {
      get { return m_ElementName; }
    }
    #endregion

    #region Property Accessors

    /// <summary>
    /// Each setter in this region stores the value and clears the matching default flag, which is
    /// what makes SaveTo write that value out.
    /// </summary>
    public string Name
    {
      get { return m_Name; }
      set
      {
        m_Name                = value;
        m_IsNameDefault       = false;
      }
    }

    /// <summary>
    /// Resolves lazily: when only the reference is known, the object is looked up in Instance.Model
    /// and cached, so the first read needs Parent set.
    /// </summary>
    public KBObject BasedOn
    {
      get
      {
        if (m_BasedOn == null && m_BasedOnReference != null)
        {
          // After this, later reads return the cached object without another lookup.
          m_BasedOn = m_BasedOnReference.GetKBObject(Instance.Model);
        }
        return m_BasedOn;
      }
      set
      {
        m_BasedOn             = value;
        // Keeps reference and object in step: assigning null clears both, so the getter cannot
        // later resolve a stale reference.
        m_BasedOnReference    = (value != null) ? new KBObjectReference(value) : null;
        m_IsBasedOnDefault    = false;
      }
    }

    /// <summary>
    /// Null when BasedOn is null, which also happens when no reference was loaded.
    /// </summary>
    public string BasedOnName
    {
      get { return BasedOn != null ? BasedOn.Name : null; }
    }

    public string Description
    {
      get { return m_Description; }
      set
      {
        m_Description                = value;
        m_IsDescriptionDefault       = false;
      }
    }

    public bool Visible
    {
      get { return m_Visible; }
      set
      {
        m_Visible                = value;
        m_IsVisibleDefault       = false;
      }
    }

    public bool ReadOnly
    {
      get { return m_ReadOnly; }
      set
      {
        m_ReadOnly                = value;
        m_IsReadOnlyDefault       = false;
      }
    }

    public string InviteMessage
    {
      get { return m_InviteMessage; }
      set
      {
        m_InviteMessage                = value;
        m_IsInviteMessageDefault       = false;
      }
    }

    public string Tooltip
    {
      get { return m_Tooltip; }
      set
      {
        m_Tooltip                = value;
        m_IsTooltipDefault       = false;
      }
    }

    public string LeftText
    {
      get { return m_LeftText; }
      set
      {
        m_LeftText                = value;
        m_IsLeftTextDefault       = false;
      }
    }

    public string RightText
    {
      get { return m_RightText; }
      set
      {
        m_RightText                = value;
        m_IsRightTextDefault       = false;
      }
    }

    public string ContextualHelpValue
    {
      get { return m_ContextualHelpValue; }
      set
      {
        m_ContextualHelpValue                = value;
        m_IsContextualHelpValueDefault       = false;
      }
    }

    public string AlternateText
    {
      get { return m_AlternateText; }
      set
      {
        m_AlternateText                = value;
        m_IsAlternateTextDefault       = false;
      }
    }

    public string Format
    {
      get { return m_Format; }
      set
      {
        m_Format                = value;
        m_IsFormatDefault       = false;
      }
    }

    /// <summary>
    /// Stored as given; no range check is made on the number of lines.
    /// </summary>
    public int MaxNumbersOfLines
    {
      get { return m_MaxNumbersOfLines; }
      set
      {
        m_MaxNumbersOfLines                = value;
        m_IsMaxNumbersOfLinesDefault       = false;
      }
    }

    public string OnStartValue
    {
      get { return m_OnStartValue; }
      set
      {
        m_OnStartValue                = value;
        m_IsOnStartValueDefault       = false;
      }
    }

    public string OnRefreshValue
    {
      get { return m_OnRefreshValue; }
      set
      {
        m_OnRefreshValue                = value;
        m_IsOnRefreshValueDefault       = false;
      }
    }

    public string OnLoadValue
    {
      get { return m_OnLoadValue; }
      set
      {
        m_OnLoadValue                = value;
        m_IsOnLoadValueDefault       = false;
      }
    }

    public bool DatePicker
    {
      get { return m_DatePicker; }
      set
      {
        m_DatePicker                = value;
        m_IsDatePickerDefault       = false;
      }
    }

    public bool DisplayFlat
    {
      get { return m_DisplayFlat; }
      set
      {
        m_DisplayFlat                = value;
        m_IsDisplayFlatDefault       = false;
      }
    }

    public string ThemeClass
    {
      get { return m_ThemeClass; }
      set
      {
        m_ThemeClass                = value;
        m_IsThemeClassDefault       = false;
      }
    }

    public string DescriptionThemeClass
    {
      get { return m_DescriptionThemeClass; }
      set
      {
        m_DescriptionThemeClass                = value;
        m_IsDescriptionThemeClassDefault       = false;
      }
    }

    #endregion
    #region Children Accessors

    /// <summary>
    /// Each child setter also points the child's Parent back to this element, so a child's own
    /// Instance lookups route through here; assigning null detaches nothing.
    /// </summary>
    public LinkElement Link
    {
      get
      {
        return m_Link;
      }
      set
      {
        m_Link = value;
        if (m_Link != null) m_Link.Parent = this;
      }
    }

    public PopOverElement PopOver
    {
      get
      {
        return m_PopOver;
      }
      set
      {
        m_PopOver = value;
        if (m_PopOver != null) m_PopOver.Parent = this;
      }
    }

    public ControlInfoElement ControlInfo
    {
      get
      {
        return m_ControlInfo;
      }
      set
      {
        m_ControlInfo = value;
        if (m_ControlInfo != null) m_ControlInfo.Parent = this;
      }
    }

    public PromptInItemElement Prompt
    {
      get
      {
        return m_Prompt;
      }
      set
      {
        m_Prompt = value;
        if (m_Prompt != null) m_Prompt.Parent = this;
      }
    }

    #endregion

    #region InternalPath

    /// <summary>
    /// Copied from the backing PatternInstanceElement in both LoadFrom and SaveTo; not part of
    /// Clone.
    /// </summary>
    public string InternalPath
    {
      get { return m_InternalPath; }
      internal set { m_InternalPath = value; }
    }

    #endregion

    #region Methods

    #region Methods for Loading 

    /// <summary>
    /// Rebuilds this object from a pattern element: resets, copies each attribute together with its
    /// default flag, loads known children, then runs OnLoadedFrom.
    /// </summary>
    internal void LoadFrom(PatternInstanceElement element)
    {
      // Save InternalPath
      this.InternalPath = element.InternalPath;

      // Check if we're OK
      if (element == null)                                    throw new ArgumentNullException("element");
      // Only elements whose Type is exactly "VariableInFormSection" are accepted; any other type
      // raises PatternInstanceException before anything is changed apart from InternalPath.
      if (element.Type != "VariableInFormSection")  throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "VariableInFormSection"));

      // Make sure we have a clean start here
      Initialize();

      // Copy info from element
      m_ElementName				    = element.Name;
      // For each setting, GetPropertyValue supplies the value and IsPropertyDefault supplies the
      // flag, so a default value is still copied in but will not be re-saved unless a setter later
      // runs.
      m_Name                          =           element.Attributes.GetPropertyValue<string>         (@"name");
      m_IsNameDefault                 =           element.Attributes.IsPropertyDefault                (@"name");
      // Only the reference is read; m_BasedOn stays null from Initialize and is resolved on first
      // use of BasedOn.
      m_BasedOnReference              =           element.Attributes.GetPropertyValue<KBObjectReference>(@"basedOnReference");
      m_IsBasedOnDefault              =           element.Attributes.IsPropertyDefault                (@"basedOn");
      m_Description                   =           element.Attributes.GetPropertyValue<string>         (@"description");
      m_IsDescriptionDefault          =           element.Attributes.IsPropertyDefault                (@"description");
      m_Visible                       =           element.Attributes.GetPropertyValue<bool>           (@"visible");
      m_IsVisibleDefault              =           element.Attributes.IsPropertyDefault                (@"visible");
      m_ReadOnly                      =           element.Attributes.GetPropertyValue<bool>           (@"readOnly");
      m_IsReadOnlyDefault             =           element.Attributes.IsPropertyDefault                (@"readOnly");
      m_InviteMessage                 =           element.Attributes.GetPropertyValue<string>         (@"inviteMessage");
      m_IsInviteMessageDefault        =           element.Attributes.IsPropertyDefault                (@"inviteMessage");
      m_Tooltip                       =           element.Attributes.GetPropertyValue<string>         (@"tooltip");
      m_IsTooltipDefault              =           element.Attributes.IsPropertyDefault                (@"tooltip");
      m_LeftText                      =           element.Attributes.GetPropertyValue<string>         (@"leftText");
      m_IsLeftTextDefault             =           element.Attributes.IsPropertyDefault                (@"leftText");
      m_RightText                     =           element.Attributes.GetPropertyValue<string>         (@"rightText");
      m_IsRightTextDefault            =           element.Attributes.IsPropertyDefault                (@"rightText");
      m_ContextualHelpValue           =           element.Attributes.GetPropertyValue<string>         (@"contextualHelpValue");
      m_IsContextualHelpValueDefault  =           element.Attributes.IsPropertyDefault                (@"contextualHelpValue");
      m_AlternateText                 =           element.Attributes.GetPropertyValue<string>         (@"alternateText");
      m_IsAlternateTextDefault        =           element.Attributes.IsPropertyDefault                (@"alternateText");
      m_Format                        =           element.Attributes.GetPropertyValue<string>         (@"format");
      m_IsFormatDefault               =           element.Attributes.IsPropertyDefault                (@"format");
      m_MaxNumbersOfLines             =           element.Attributes.GetPropertyValue<int>            (@"maxNumbersOfLines");
      m_IsMaxNumbersOfLinesDefault    =           element.Attributes.IsPropertyDefault                (@"maxNumbersOfLines");
      m_OnStartValue                  =           element.Attributes.GetPropertyValue<string>         (@"onStartValue");
      m_IsOnStartValueDefault         =           element.Attributes.IsPropertyDefault                (@"onStartValue");
      m_OnRefreshValue                =           element.Attributes.GetPropertyValue<string>         (@"onRefreshValue");
      m_IsOnRefreshValueDefault       =           element.Attributes.IsPropertyDefault                (@"onRefreshValue");
      m_OnLoadValue                   =           element.Attributes.GetPropertyValue<string>         (@"onLoadValue");
      m_IsOnLoadValueDefault          =           element.Attributes.IsPropertyDefault                (@"onLoadValue");
      m_DatePicker                    =           element.Attributes.GetPropertyValue<bool>           (@"datePicker");
      m_IsDatePickerDefault           =           element.Attributes.IsPropertyDefault                (@"datePicker");
      m_DisplayFlat                   =           element.Attributes.GetPropertyValue<bool>           (@"displayFlat");
      m_IsDisplayFlatDefault          =           element.Attributes.IsPropertyDefault                (@"displayFlat");
      m_ThemeClass                    =           element.Attributes.GetPropertyValue<string>         (@"themeClass");
      m_IsThemeClassDefault           =           element.Attributes.IsPropertyDefault                (@"themeClass");
      m_DescriptionThemeClass         =           element.Attributes.GetPropertyValue<string>         (@"descriptionThemeClass");
      m_IsDescriptionThemeClassDefault=           element.Attributes.IsPropertyDefault                (@"descriptionThemeClass");

      // Load Children
      foreach (PatternInstanceElement childElement in element.Children)
      {
        // Children are matched by node name; names other than the four below fall to the default
        // case and are ignored.
        string childName = childElement.Name;

        switch (childName)
        {
			case "link":
				// Each branch builds a fresh child, loads it, then assigns through the property so
				// its Parent is set; a second child with the same name replaces the first.
				LinkElement linkElement = new LinkElement();
				linkElement.LoadFrom(childElement);
				this.Link = linkElement;
				break;
			case "popOver":
				PopOverElement popOverElement = new PopOverElement();
				popOverElement.LoadFrom(childElement);
				this.PopOver = popOverElement;
				break;
			case "controlInfo":
				ControlInfoElement controlInfoElement = new ControlInfoElement();
				controlInfoElement.LoadFrom(childElement);
				this.ControlInfo = controlInfoElement;
				break;
			case "prompt":
				PromptInItemElement promptElement = new PromptInItemElement();
				promptElement.LoadFrom(childElement);
				this.Prompt = promptElement;
				break;

			default: break;
        }
      }

      // Do whatever we need to do after loading this element
      OnLoadedFrom(element);
    }

    /// <summary>
    /// Runs after fields and children are loaded; ElementRelativePosition is read through its
    /// property definition rather than a field/flag pair, and the base class then reads any further
    /// properties from the same element.
    /// </summary>
    private void OnLoadedFrom(PatternInstanceElement element)
    {
      this.ElementRelativePosition = ElementRelativePositionProperty.Instance.GetValue(element.Attributes);
      this.LoadPropertiesFromElement(element);
    }

    #endregion

		#region	Methods for Saving

		/// <summary>
		/// Writes this object into a pattern element: the element is cleared, a serializing marker
		/// is set, each non-default value and each present child is written, and the marker is
		/// reset at the end.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			// Check if we're OK
			if (element == null)                                      throw new ArgumentNullException("element");
			// Mirrors the type check in LoadFrom, so a wrong target is rejected before it is
			// cleared.
			if (element.Type != "VariableInFormSection") throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
				GetType().FullName,
				"VariableInFormSection"));

			// Make sure we have a clean start here
			element.Initialize();

			// Let's get ready to save by avoiding triggering too many validations
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Copy back to "element" the info stored in attributes
			SaveAttribute(element, @"name",                                     m_Name,                          m_IsNameDefault);
			// The reference is saved under "basedOnReference", the same key LoadFrom reads it
			// from.
			SaveAttribute(element, @"basedOnReference",                         m_BasedOnReference,              m_IsBasedOnDefault);
			SaveAttribute(element, @"description",                              m_Description,                   m_IsDescriptionDefault);
			// Value types are boxed here, so a false or zero whose flag is cleared is still
			// written; only the flag decides for them.
			SaveAttribute(element, @"visible",                                  m_Visible,                       m_IsVisibleDefault);
			SaveAttribute(element, @"readOnly",                                 m_ReadOnly,                      m_IsReadOnlyDefault);
			SaveAttribute(element, @"inviteMessage",                            m_InviteMessage,                 m_IsInviteMessageDefault);
			SaveAttribute(element, @"tooltip",                                  m_Tooltip,                       m_IsTooltipDefault);
			SaveAttribute(element, @"leftText",                                 m_LeftText,                      m_IsLeftTextDefault);
			SaveAttribute(element, @"rightText",                                m_RightText,                     m_IsRightTextDefault);
			SaveAttribute(element, @"contextualHelpValue",                      m_ContextualHelpValue,           m_IsContextualHelpValueDefault);
			SaveAttribute(element, @"alternateText",                            m_AlternateText,                 m_IsAlternateTextDefault);
			SaveAttribute(element, @"format",                                   m_Format,                        m_IsFormatDefault);
			SaveAttribute(element, @"maxNumbersOfLines",                        m_MaxNumbersOfLines,             m_IsMaxNumbersOfLinesDefault);
			SaveAttribute(element, @"onStartValue",                             m_OnStartValue,                  m_IsOnStartValueDefault);
			SaveAttribute(element, @"onRefreshValue",                           m_OnRefreshValue,                m_IsOnRefreshValueDefault);
			SaveAttribute(element, @"onLoadValue",                              m_OnLoadValue,                   m_IsOnLoadValueDefault);
			SaveAttribute(element, @"datePicker",                               m_DatePicker,                    m_IsDatePickerDefault);
			SaveAttribute(element, @"displayFlat",                              m_DisplayFlat,                   m_IsDisplayFlatDefault);
			SaveAttribute(element, @"themeClass",                               m_ThemeClass,                    m_IsThemeClassDefault);
			SaveAttribute(element, @"descriptionThemeClass",                    m_DescriptionThemeClass,         m_IsDescriptionThemeClassDefault);

			// Save all children
			if(m_Link != null)
			{
				// Children are added in the fixed order link, popOver, controlInfo, prompt, each
				// under the name LoadFrom matches on, so a save followed by a load rebuilds the
				// same children.
				PatternInstanceElement childElement;

				childElement = element.Children.AddNewElement(@"link");
				m_Link.SaveTo(childElement);
			}

			if(m_PopOver != null)
			{
				PatternInstanceElement childElement;

				childElement = element.Children.AddNewElement(@"popOver");
				m_PopOver.SaveTo(childElement);
			}

			if(m_ControlInfo != null)
			{
				PatternInstanceElement childElement;

				childElement = element.Children.AddNewElement(@"controlInfo");
				m_ControlInfo.SaveTo(childElement);
			}

			if(m_Prompt != null)
			{
				PatternInstanceElement childElement;

				childElement = element.Children.AddNewElement(@"prompt");
				m_Prompt.SaveTo(childElement);
			}


			// Save InternalPath
			this.InternalPath = element.InternalPath;

			// Restore triggering of validations and such
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

    /// <summary>
    /// Writes one attribute only when it is marked non-default and is not null; for example a
    /// Tooltip set to "" is written as an empty string, while a Tooltip set to null is skipped and
    /// falls back to the element's default.
    /// </summary>
    private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
    {
      if (! isAttDefault && attValue != null)
      {
        element.Attributes.SilentSetPropertyValue(attName, attValue);
      }
    }

    #endregion

    #region Methods for Cloning

    /// <summary>
    /// Copies every setting and deep-copies each present child through its own Clone; the clone has
    /// no Parent, InternalPath or ElementName of its own.
    /// </summary>
    public VariableInFormSectionElement Clone()
    {
      VariableInFormSectionElement clone = new VariableInFormSectionElement();

      // Copy attributes
      clone.Name                          = Name;
      // Reading BasedOn may resolve the object through Instance.Model, so the source must have a
      // parent when it holds an unresolved reference.
      clone.BasedOn                       = BasedOn;
      clone.Description                   = Description;
      clone.Visible                       = Visible;
      clone.ReadOnly                      = ReadOnly;
      clone.InviteMessage                 = InviteMessage;
      clone.Tooltip                       = Tooltip;
      clone.LeftText                      = LeftText;
      clone.RightText                     = RightText;
      clone.ContextualHelpValue           = ContextualHelpValue;
      clone.AlternateText                 = AlternateText;
      clone.Format                        = Format;
      clone.MaxNumbersOfLines             = MaxNumbersOfLines;
      clone.OnStartValue                  = OnStartValue;
      clone.OnRefreshValue                = OnRefreshValue;
      clone.OnLoadValue                   = OnLoadValue;
      clone.DatePicker                    = DatePicker;
      clone.DisplayFlat                   = DisplayFlat;
      clone.ThemeClass                    = ThemeClass;
      clone.DescriptionThemeClass         = DescriptionThemeClass;

      // Copy children
      if(Link != null)
      {
      	// Assigning through the Link setter points the copied child's Parent at the clone, not at
      	// the original.
      	clone.Link = Link.Clone();
      }
      if(PopOver != null)
      {
      	clone.PopOver = PopOver.Clone();
      }
      if(ControlInfo != null)
      {
      	clone.ControlInfo = ControlInfo.Clone();
      }
      if(Prompt != null)
      {
      	clone.Prompt = Prompt.Clone();
      }

      // Done
      return clone;
    }

    IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
    {
      return this.Clone();
    }

    #endregion

    #region Utility Functions

    /// <summary>
    /// Walks a child path one segment at a time: an empty list returns this element, otherwise the
    /// first segment picks a child that resolves the rest.
    /// </summary>
    internal object GetElement(List<string> path)
    {
      if (path.Count == 0) return this;

      // Get the first element of the path
      string childName;
      int childIndex;
      // The segment is split into a name and an index; only the name is used here since each child
      // kind occurs at most once.
      GarroTixInstance.ParseChildPath(path[0], out childName, out childIndex);
      // The caller's list is consumed in place, so each level sees only the segments below it.
      path.RemoveAt(0);

      switch (childName)
      {
		case "link":
			// A known child name whose child is null breaks out and makes the method return null
			// rather than throw.
			if(Link != null)
			{
				return Link.GetElement(path);
			}
			break;
		case "popOver":
			if(PopOver != null)
			{
				return PopOver.GetElement(path);
			}
			break;
		case "controlInfo":
			if(ControlInfo != null)
			{
				return ControlInfo.GetElement(path);
			}
			break;
		case "prompt":
			if(Prompt != null)
			{
				return Prompt.GetElement(path);
			}
			break;

		// Any other name is not a child of this element and raises PatternInstanceException naming
		// the missing child and this type.
		default: throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
      }

      return null;
    }
    #endregion
    #region ElementAdapter

    public override string ToString()
    {
      // Interpolating a null Name yields an empty string rather than null.
      return $"{Name}";
    }

    public override ITypedObject GetTypeInfo()
    {
      return TypeInfo;
    }

    public override string GetDescription()
    {
      return Description;
    }

    public override bool GetVisible()
    {
      return Visible;
    }

    public override string GetThemeClass()
    {
      return ThemeClass;
    }

    public override string GetFormat()
    {
      return Format;
    }

    public override string GetContextualHelpValue()
    {
      return ContextualHelpValue;
    }

    /// <summary>
    /// Returns the Link child through the ILink bridge property defined below.
    /// </summary>
    public override CommonLink GetLink()
    {
      return ILink;
    }

    public override string GetLeftText()
    {
      return LeftText;
    }

    public override string GetRightText()
    {
      return RightText;
    }

    /// <summary>
    /// This element always reports itself as not required.
    /// </summary>
    public override bool IsRequired()
    {
      return false;
    }

    public override CommonControlInfo GetControlInfo()
    {
      // ControlInfoElement is returned as the common CommonControlInfo type the base class
      // expects.
      return ControlInfo;
    }

    public override ElementRelativePositionEnum GetElementRelativePosition()
    {
      return ElementRelativePosition;
    }

    public override string GetName()
    {
      return Name;
    }

    public override KBObject GetBasedOn()
    {
      return BasedOn;
    }

    public override string GetBasedOnName()
    {
      return BasedOnName;
    }

    public override bool GetReadOnly()
    {
      return ReadOnly;
    }

    public override string GetDescriptionThemeClass()
    {
      return DescriptionThemeClass;
    }

    public override string GetOnStartValue()
    {
      return OnStartValue;
    }

    public override string GetOnRefreshValue()
    {
      return OnRefreshValue;
    }

    public override string GetOnLoadValue()
    {
      return OnLoadValue;
    }

    public override bool GetDatePicker()
    {
      return DatePicker;
    }

    public override bool GetDisplayFlat()
    {
      return DisplayFlat;
    }

    public override CommonPromptInItem GetPrompt()
    {
      return Prompt;
    }

    public override string GetTooltip()
    {
      return Tooltip;
    }

    public override string GetAlternateText()
    {
      return AlternateText;
    }

    public override string GetInviteMessage()
    {
      return InviteMessage;
    }

    public override int GetMaxNumberOfLines()
    {
      return MaxNumbersOfLines;
    }

    /// <summary>
    /// Filled by OnLoadedFrom from the element attributes; it has no default flag and is not
    /// written by SaveTo or copied by Clone.
    /// </summary>
    public ElementRelativePositionEnum ElementRelativePosition { get; set; }


    /// <summary>
    /// Chooses the description layout from the nearest context: an AttributesInFormSectionElement
    /// ancestor first, then a LayoutAttributesElement ancestor, and otherwise the model-wide
    /// "TransactionDescriptionsLayout" setting.
    /// </summary>
    public override DescriptionLayoutValue DescriptionLayout()
    {
      var attributesLayoutNode = this.GetParent<AttributesInFormSectionElement>();
      if (attributesLayoutNode != null)
      {
        // Passes the section's own DescriptionsLayout together with the model-wide setting to
        // ValidValue, and converts the string result into a layout value.
        var currentValue = Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(attributesLayoutNode.DescriptionsLayout, SELDAZOGeneralSettings.Get(this.Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout"));
        return currentValue.ToDescriptionLayoutValue();
      }

      var layoutAttributes = this.GetParent<LayoutAttributesElement>();
      if (layoutAttributes != null)
      {
        // Looks up, in the layout's form designer tree, the attributes node whose InternalName
        // equals this section's LayoutSlotName, so the layout's declared default can take part.
        var attributesNode = (layoutAttributes.Parent.DynamicLayout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)
          .GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(c =>
            c is LayoutDefinitionAttributesNode layoutDefinitionAttributesNode
            && layoutDefinitionAttributesNode.InternalName == layoutAttributes.LayoutSlotName) as
            LayoutDefinitionAttributesNode;

        var attDef = attributesNode.DefaultDescriptionsLayout;
        // Here the fallback given with the section's DescriptionsLayout is that layout node's
        // DefaultDescriptionsLayout, not the model setting.
        var currentValue = Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(layoutAttributes.DescriptionsLayout, attDef);
        return currentValue.ToDescriptionLayoutValue();
      }

      // Reached only when neither ancestor exists; needs Instance, and so Parent, to get the
      // model.
      return (SELDAZOGeneralSettings.Get(this.Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout")).ToDescriptionLayoutValue();
    }

    // Backward compatibility
    public Jalnora.SELDAZO.Common.CommonLink ILink { get { return Link; } }

    public override CommonPopOver GetPopOver()
    {
      return PopOver;
    }

    #endregion
    #region FormatValue
    /// <summary>
    /// Named Format values; Default matches the value Initialize puts in m_Format.
    /// </summary>
    public static class FormatValue
    {
      public const string Default = @"<default>";
      public const string Text                     = @"Text";
      public const string HTML                     = @"HTML";
      public const string RawHTML                  = @"Raw HTML";
      public const string TextWithMeaningfulSpaces = @"Text with meaningful spaces";
    }
    #endregion

    #endregion
  }
}
