/*
 * Maps four kinds of node from a pattern instance tree onto typed settings objects. Each class
 * reads its attributes and children from a PatternInstanceElement in LoadFrom, writes them back in
 * SaveTo, copies itself in Clone and resolves a child path in GetElement. Every attribute is
 * paired with an is-default flag: Initialize sets the default value with the flag true, property
 * setters clear the flag, LoadFrom copies it from the element, and SaveAttribute writes only
 * values whose flag is false. Theme and Grid each own one child element, which Initialize creates,
 * LoadFrom replaces when a child of matching name exists, and SaveTo writes into the same-named
 * child. Parent links are set through internal setters, and Settings is reached by walking that
 * chain, so members that need the model work only on attached elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Artech.Common.Framework;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.RaltaVio
{
	      #region SettingsObjects
	      /// <summary>
        /// Defines SettingsObjectsElement class (Name = Objects)
        /// </summary>
        public class SettingsObjectsElement : IRaltaVioSettingsElement
        {
		      #region Attributes

          /// <summary>
		      /// Gets or sets Prompt attribute
		      /// </summary>
		      public string Prompt
		      {
			        get { return m_Prompt; }
			        // Any assignment clears the default flag, even one of the value already held.
			        // Setting Prompt to "Prompt<TrnName>" therefore still makes SaveTo write it
			        // explicitly.
			        set { m_Prompt = value; m_IsPromptDefault = false; }
		      }
          /// <summary>
          /// Default values of class <see cref="GarmeLin.RaltaVio.SettingsObjectsElement.PromptValue"/>
          /// </summary>
          public static class PromptValue
          {
              /// <summary>
              /// This class keeps the token as literal text inside the default prompt and performs
              /// no substitution of it.
              /// </summary>
              public const string TrnName = "<TrnName>";
          }

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="GarmeLin.RaltaVio.SettingsObjectsElement"/> class. (Element = Objects)
            /// </summary>
            public SettingsObjectsElement() { Initialize(); }
	          /// <summary>
	          /// Resets Prompt to its default with the flag true and the name to "&lt;Unknown&gt;".
	          /// It does not touch Parent or InternalPath, so a reset keeps the element attached.
	          /// LoadFrom calls it first so that a reused instance starts from defaults.
	          /// </summary>
	          public void Initialize()
	          {
                  m_ElementName = "<Unknown>";

			            // Initialization of SettingsObjectsElement elements attributes
			            m_Prompt = "Prompt<TrnName>";
			            m_IsPromptDefault = true;
			            // End of initialization of SettingsObjectsElement elements attributes
            }
            #endregion

            #region Parent and navigation properties

            /// <summary>
            /// Gets Settings
            /// </summary>
            public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }

            /// <summary>
            /// Gets the object's parent
            /// </summary>
            public RaltaVioSettings Parent
            {
                get { return m_Parent; }
                // Only code in this assembly can set the link. Nothing in this class sets it for
                // itself, so the owner must assign it before Settings is read.
                internal set { m_Parent = value; }
            }

            #region IRaltaVioSettingsElement Members

            /// <summary>
            /// Exposes the same parent through the interface, upcast from the typed property.
            /// </summary>
            IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return this.Parent; } }

            #endregion

            #endregion

            #region Operations

            #region Properties


            /// <summary>
            /// Gets the Element's name.
            /// </summary>
            internal string ElementName { get { return m_ElementName; } }

                           
          
          
            /// <summary>
            /// Gets the node's internal path.
            /// </summary>
            public string InternalPath
            {
                get { return m_InternalPath; }
                // Set by LoadFrom from the source element and by SaveTo from the target element.
                // Initialize leaves it alone, so it survives a reset.
                internal set { m_InternalPath = value; }
            }
            #endregion
         
            #region Serialization

            /// <summary>
            /// Rebuilds state from a node of type "Objects": it resets to defaults, takes the
            /// node's name, then reads Prompt and whether the node holds it only as its default. A
            /// node of another type raises PatternInstanceException before anything but the
            /// internal path is changed.
            /// </summary>
            internal void LoadFrom(PatternInstanceElement element)
            {
                this.InternalPath = element.InternalPath;
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element.Type != "Objects")
                    throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                        this.GetType().FullName, "Objects"));

                // Must run before the name is copied, because Initialize resets the name to
                // "<Unknown>". Swapping the two steps would lose the loaded name.
                this.Initialize();

                m_ElementName = element.Name;

                // Loading attributes
                  
                m_Prompt = element.Attributes.GetPropertyValue<string>("Prompt");
                // The flag comes from the element itself, so a value the element reports as
                // default stays default here and is skipped again by a later SaveTo.
                m_IsPromptDefault = element.Attributes.IsPropertyDefault("Prompt");
                          
            }

            /// <summary>
            /// Writes state into a node of type "Objects" after clearing it, so only non-default
            /// attributes end up on the node. The serializing marker property is set before the
            /// attribute writes and reset after them.
            /// </summary>
            internal void SaveTo(PatternInstanceElement element)
            {
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element.Type != "Objects")
                    throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                        this.GetType().FullName, "Objects"));

            
                // Clearing first means an attribute skipped by SaveAttribute is left in the
                // element's reset state rather than keeping a value from an earlier save.
                element.Initialize();

                // Saving attributes
                element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
                
                SaveAttribute(element, "Prompt", m_Prompt, m_IsPromptDefault);
                
                // Taken after writing, so the stored path matches the element this object was last
                // saved to.
                this.InternalPath = element.InternalPath;
                element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
            }

           /// <summary>
           /// Skips a value when its flag marks it as default or when it is null. Boxed bools are
           /// never null, so for them only the flag decides. For example, Caption "" with the flag
           /// true is skipped; after Caption = "" the flag is false and "" is written.
           /// </summary>
           private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
            {
                if (!isAttDefault && attValue != null)
                    element.Attributes.SilentSetPropertyValue(attName, attValue);
            }

            #endregion

            #region Clone support

			 /// <summary>
			 /// Produces a detached copy: Parent and InternalPath stay unset and ElementName is
			 /// "&lt;Unknown&gt;". Because the copy goes through the setter, Prompt is marked
			 /// non-default on the clone even when the source held the default.
			 /// </summary>
			 public SettingsObjectsElement Clone()
			{
			   SettingsObjectsElement cloned = new SettingsObjectsElement();
			   cloned.Prompt = this.Prompt;
			  return cloned;
			}

            #region IRaltaVioSettingsElement Members
            IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return this.Clone(); }


            #endregion

            #endregion

            #region GetElement
            /// <summary>
            /// An empty path names this element itself. The class has no children, so any remaining
            /// segment raises PatternInstanceException quoting the first segment; for example, a
            /// path of ["Foo"] fails with Child 'Foo'.
            /// </summary>
            internal object GetElement(List<string> path)
            {
                if (path.Count == 0)
                    return this;
                string name = path[0];
              
                throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
            }
            #endregion

            #region ToString

            public override string ToString()
            {
                // A fixed label, independent of the loaded element name.
                return "Objects";
            }

            #endregion
           
            #endregion

            #region Properties

            #region Settings members

            #endregion			

            #region Attributes members

			/// <summary>
			/// Prompt text and its default flag. The flag is true after Initialize, false after any
			/// set, and copied from the element on load.
			/// </summary>
			private string m_Prompt;
			private bool m_IsPromptDefault; 

			#endregion			

			#region Children members
			#endregion

            #region Navigation properties members
            /// <summary>
            /// The owning settings object. Settings resolves through it, so it must be set before
            /// Settings is read.
            /// </summary>
            private RaltaVioSettings m_Parent;
            #endregion

            #region Local members


            /// <summary>
            /// Name of the element last loaded, or "&lt;Unknown&gt;" after Initialize.
            /// </summary>
            protected string m_ElementName;
            #endregion

            #region Serialization members
            /// <summary>
            /// Path of the element last loaded from or saved to.
            /// </summary>
            private string m_InternalPath;
            #endregion

            #endregion
        }
        #endregion
        #region SettingsTheme
        /// <summary>
        /// Defines SettingsThemeElement class (Name = Theme)
        /// </summary>
        public class SettingsThemeElement : IRaltaVioSettingsElement
        {
            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="GarmeLin.RaltaVio.SettingsThemeElement"/> class. (Element = Theme)
            /// </summary>
            public SettingsThemeElement() { Initialize(); }
	          /// <summary>
	          /// Creates a fresh default Prompt child and parents it to this element, so Prompt is
	          /// non-null from construction on. A load that finds no Prompt child keeps this
	          /// default child.
	          /// </summary>
	          public void Initialize()
	          {
                  m_ElementName = "<Unknown>";

			            // Initialization of SettingsThemeElement elements children
			            m_Prompt = new SettingsPromptThemeElement();
            // Links the new child back to this element so it can reach its parent.
            m_Prompt.Parent = this;
			            // End of initialization of SettingsThemeElement elements children
			        }
            #endregion

            #region Parent and navigation properties

            /// <summary>
            /// Gets Settings
            /// </summary>
            public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }

            /// <summary>
            /// Gets the object's parent
            /// </summary>
            public RaltaVioSettings Parent
            {
                get { return m_Parent; }
                internal set { m_Parent = value; }
            }

            #region IRaltaVioSettingsElement Members

            IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return this.Parent; } }

            #endregion

            #endregion

            #region Operations

            #region Properties


            /// <summary>
            /// Gets the Element's name.
            /// </summary>
            internal string ElementName { get { return m_ElementName; } }

                           
          
            /// <summary>
            /// Gets Prompt child
            /// </summary>
            public SettingsPromptThemeElement Prompt
            {
                  get { return m_Prompt; }
                  // Rejects null, so the child slot is never emptied through this property, and
                  // re-parents the assigned child to this element.
                  set { if (value == null) throw new ArgumentNullException("value");  m_Prompt = value; m_Prompt.Parent = this; }
            }
          
            /// <summary>
            /// Gets the node's internal path.
            /// </summary>
            public string InternalPath
            {
                get { return m_InternalPath; }
                internal set { m_InternalPath = value; }
            }
            #endregion
         
            #region Serialization

            /// <summary>
            /// Loads a node of type "Theme": it resets, takes the name, then scans the node's
            /// children by name. Only a child named "Prompt" is used and others are ignored. If
            /// several children share that name the last one wins, because each one replaces the
            /// previous through the setter.
            /// </summary>
            internal void LoadFrom(PatternInstanceElement element)
            {
                this.InternalPath = element.InternalPath;
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element.Type != "Theme")
                    throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                        this.GetType().FullName, "Theme"));

                this.Initialize();

                m_ElementName = element.Name;

                // Loading children
                   
                foreach (PatternInstanceElement child in element.Children)
                {   
                  
                    if(child.Name == "Prompt")
                    {
                      SettingsPromptThemeElement  newPromptElement = new SettingsPromptThemeElement();
                      newPromptElement.LoadFrom(child);
                      // Assigning through the property sets the new child's Parent to this
                      // element.
                      this.Prompt = newPromptElement;
                      
                    }
                   
                }                
            }

            /// <summary>
            /// Saves into a node of type "Theme" after clearing it. This element has no attributes,
            /// so only the Prompt child is written, into the element's child named "Prompt".
            /// </summary>
            internal void SaveTo(PatternInstanceElement element)
            {
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element.Type != "Theme")
                    throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                        this.GetType().FullName, "Theme"));

            
                element.Initialize();

                // Saving children
                 
                  if(m_Prompt != null)
                  {
                    // Looked up by the same name that LoadFrom matches, so a save followed by a
                    // load finds the child again.
                    PatternInstanceElement childElement = element.Children["Prompt"];
                    m_Prompt.SaveTo(childElement);
                  }
               
               
                this.InternalPath = element.InternalPath;
                element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
            }

           private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
            {
                if (!isAttDefault && attValue != null)
                    element.Attributes.SilentSetPropertyValue(attName, attValue);
            }

            #endregion

            #region Clone support

			 /// <summary>
			 /// Copies the Prompt child through its own Clone and assigns it through the setter,
			 /// which parents the copy to the new element. The clone itself has no parent.
			 /// </summary>
			 public SettingsThemeElement Clone()
			{
			   SettingsThemeElement cloned = new SettingsThemeElement();
			  		    cloned.Prompt = this.Prompt.Clone();
			   return cloned;
			}

            #region IRaltaVioSettingsElement Members
            IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return this.Clone(); }


            #endregion

            #endregion

            #region GetElement
            /// <summary>
            /// Consumes one segment per level. ParseChildPath splits path[0] into a name and a
            /// position, the position is not used here, and the segment is removed before
            /// delegating. For example, ["Prompt", "X"] becomes ["X"] and is passed to
            /// Prompt.GetElement. Any other name throws.
            /// </summary>
            internal object GetElement(List<string> path)
            {
                if (path.Count == 0)
                    return this;
                string name;
			     int position;
			     GarmeLin.RaltaVio.RaltaVioSettings.ParseChildPath(path[0], out name, out position);
                 // This changes the list passed in, so callers that need the full path afterwards
                 // must pass a copy.
                 path.RemoveAt(0);
                     if(name == "Prompt")
                    {
                        if(Prompt != null)
                            return Prompt.GetElement(path);
                        else
                            return null;                        
                    }
                   
                throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
            }
            #endregion

            #region ToString

            public override string ToString()
            {
                return "Theme";
            }

            #endregion
           
            #endregion

            #region Properties

            #region Settings members

            #endregion			

            #region Attributes members

			#endregion			

			#region Children members
			/// <summary>
			/// Non-null after construction, since Initialize creates it and the setter refuses
			/// null.
			/// </summary>
			private SettingsPromptThemeElement m_Prompt;
			#endregion

            #region Navigation properties members
            private RaltaVioSettings m_Parent;
            #endregion

            #region Local members


            protected string m_ElementName;
            #endregion

            #region Serialization members
            private string m_InternalPath;
            #endregion

            #endregion
        }
        #endregion
        #region SettingsGrid
        /// <summary>
        /// Defines SettingsGridElement class (Name = Grid)
        /// </summary>
        public class SettingsGridElement : IRaltaVioSettingsElement
        {
		      #region Attributes

			  		      /// <summary>
		      /// Gets or sets AllowRuntimeColumnSelection attribute
		      /// </summary>
		      public bool AllowRuntimeColumnSelection
		      {
			        get { return m_AllowRuntimeColumnSelection; }
			        // A bool attribute whose default is false with the flag true.
			        set { m_AllowRuntimeColumnSelection = value; m_IsAllowRuntimeColumnSelectionDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets PageDefaultOptions attribute
		      /// </summary>
		      public string PageDefaultOptions
		      {
			        get { return m_PageDefaultOptions; }
			        // The options are kept as one string; this class does not parse or check its
			        // comma-separated parts.
			        set { m_PageDefaultOptions = value; m_IsPageDefaultOptionsDefault = false; }
		      }

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="GarmeLin.RaltaVio.SettingsGridElement"/> class. (Element = Grid)
            /// </summary>
            public SettingsGridElement() { Initialize(); }
	          /// <summary>
	          /// Sets AllowRuntimeColumnSelection to false and PageDefaultOptions to
	          /// "10,20,50,100,200", both marked as default, and creates a fresh default PromptGrid
	          /// child parented to this element.
	          /// </summary>
	          public void Initialize()
	          {
                  m_ElementName = "<Unknown>";

			            // Initialization of SettingsGridElement elements attributes
			            m_AllowRuntimeColumnSelection = false;
			            m_IsAllowRuntimeColumnSelectionDefault = true;
			            m_PageDefaultOptions = "10,20,50,100,200";
			            m_IsPageDefaultOptionsDefault = true;
			            // End of initialization of SettingsGridElement elements attributes
			            // Initialization of SettingsGridElement elements children
			            m_PromptGrid = new SettingsPromptGridElement();
            m_PromptGrid.Parent = this;
			            // End of initialization of SettingsGridElement elements children
			        }
            #endregion

            #region Parent and navigation properties

            /// <summary>
            /// Gets Settings
            /// </summary>
            public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }

            /// <summary>
            /// Gets the object's parent
            /// </summary>
            public RaltaVioSettings Parent
            {
                get { return m_Parent; }
                internal set { m_Parent = value; }
            }

            #region IRaltaVioSettingsElement Members

            IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return this.Parent; } }

            #endregion

            #endregion

            #region Operations

            #region Properties


            /// <summary>
            /// Gets the Element's name.
            /// </summary>
            internal string ElementName { get { return m_ElementName; } }

                           
          
            /// <summary>
            /// Gets PromptGrid child
            /// </summary>
            public SettingsPromptGridElement PromptGrid
            {
                  get { return m_PromptGrid; }
                  // Refuses null and re-parents the assigned child, as Theme does for its Prompt
                  // child.
                  set { if (value == null) throw new ArgumentNullException("value");  m_PromptGrid = value; m_PromptGrid.Parent = this; }
            }
          
            /// <summary>
            /// Gets the node's internal path.
            /// </summary>
            public string InternalPath
            {
                get { return m_InternalPath; }
                internal set { m_InternalPath = value; }
            }
            #endregion
         
            #region Serialization

            /// <summary>
            /// Loads a node of type "Grid": attributes first, then the child named "PromptGrid".
            /// Other children are ignored, and if none matches, the default child from Initialize
            /// remains.
            /// </summary>
            internal void LoadFrom(PatternInstanceElement element)
            {
                this.InternalPath = element.InternalPath;
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element.Type != "Grid")
                    throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                        this.GetType().FullName, "Grid"));

                this.Initialize();

                m_ElementName = element.Name;

                // Loading attributes
                  
                m_AllowRuntimeColumnSelection = element.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
                m_IsAllowRuntimeColumnSelectionDefault = element.Attributes.IsPropertyDefault("AllowRuntimeColumnSelection");
                          
                  
                // The key is spelled "pageDefaultOptions" with a lowercase first letter. SaveTo
                // uses the same spelling, and both must change together for the value to
                // round-trip.
                m_PageDefaultOptions = element.Attributes.GetPropertyValue<string>("pageDefaultOptions");
                m_IsPageDefaultOptionsDefault = element.Attributes.IsPropertyDefault("pageDefaultOptions");
                          

                // Loading children
                   
                foreach (PatternInstanceElement child in element.Children)
                {   
                  
                    if(child.Name == "PromptGrid")
                    {
                      SettingsPromptGridElement  newPromptGridElement = new SettingsPromptGridElement();
                      newPromptGridElement.LoadFrom(child);
                      this.PromptGrid = newPromptGridElement;
                      
                    }
                   
                }                
            }

            /// <summary>
            /// Clears the node, writes the attributes under the serializing marker, then writes
            /// PromptGrid into the element's child of that name.
            /// </summary>
            internal void SaveTo(PatternInstanceElement element)
            {
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element.Type != "Grid")
                    throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                        this.GetType().FullName, "Grid"));

            
                element.Initialize();

                // Saving attributes
                element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
                
                // The bool is boxed into object here; a value flagged as default is skipped even
                // though it is not null.
                SaveAttribute(element, "AllowRuntimeColumnSelection", m_AllowRuntimeColumnSelection, m_IsAllowRuntimeColumnSelectionDefault);
                SaveAttribute(element, "pageDefaultOptions", m_PageDefaultOptions, m_IsPageDefaultOptionsDefault);
                
                // Saving children
                 
                  if(m_PromptGrid != null)
                  {
                    PatternInstanceElement childElement = element.Children["PromptGrid"];
                    m_PromptGrid.SaveTo(childElement);
                  }
               
                this.InternalPath = element.InternalPath;
                element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
            }

           private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
            {
                if (!isAttDefault && attValue != null)
                    element.Attributes.SilentSetPropertyValue(attName, attValue);
            }

            #endregion

            #region Clone support

			 /// <summary>
			 /// Copies the attributes through their setters, which marks both as non-default on the
			 /// clone, and copies PromptGrid through its own Clone.
			 /// </summary>
			 public SettingsGridElement Clone()
			{
			   SettingsGridElement cloned = new SettingsGridElement();
			    cloned.AllowRuntimeColumnSelection = this.AllowRuntimeColumnSelection;
			    cloned.PageDefaultOptions = this.PageDefaultOptions;
			  		    cloned.PromptGrid = this.PromptGrid.Clone();
			   return cloned;
			}

            #region IRaltaVioSettingsElement Members
            IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return this.Clone(); }


            #endregion

            #endregion

            #region GetElement
            /// <summary>
            /// Uses the same scheme as Theme.GetElement, with "PromptGrid" as the only child name.
            /// For example, ["PromptGrid"] leaves an empty list for the child to resolve.
            /// </summary>
            internal object GetElement(List<string> path)
            {
                if (path.Count == 0)
                    return this;
                string name;
			     int position;
			     GarmeLin.RaltaVio.RaltaVioSettings.ParseChildPath(path[0], out name, out position);
                 path.RemoveAt(0);
                     if(name == "PromptGrid")
                    {
                        if(PromptGrid != null)
                            return PromptGrid.GetElement(path);
                        else
                            return null;                        
                    }
                   
                throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
            }
            #endregion

            #region ToString

            public override string ToString()
            {
                return "Grid";
            }

            #endregion
           
            #endregion

            #region Properties

            #region Settings members

            #endregion			

            #region Attributes members

			/// <summary>
			/// Column-selection switch and its default flag.
			/// </summary>
			private bool m_AllowRuntimeColumnSelection;
			private bool m_IsAllowRuntimeColumnSelectionDefault; 

			/// <summary>
			/// Options string and its default flag, saved under "pageDefaultOptions".
			/// </summary>
			private string m_PageDefaultOptions;
			private bool m_IsPageDefaultOptionsDefault; 

			#endregion			

			#region Children members
			/// <summary>
			/// Non-null after construction, since Initialize creates it and the setter refuses
			/// null.
			/// </summary>
			private SettingsPromptGridElement m_PromptGrid;
			#endregion

            #region Navigation properties members
            private RaltaVioSettings m_Parent;
            #endregion

            #region Local members


            protected string m_ElementName;
            #endregion

            #region Serialization members
            private string m_InternalPath;
            #endregion

            #endregion
        }
        #endregion
        #region SettingsAction
        /// <summary>
        /// Defines SettingsActionElement class (Name = Action)
        /// </summary>
        public class SettingsActionElement : IRaltaVioSettingsElement
        {
		      #region Attributes

			  		      /// <summary>
		      /// Gets or sets Caption attribute
		      /// </summary>
		      public string Caption
		      {
			        get { return m_Caption; }
			        set { m_Caption = value; m_IsCaptionDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets Tooltip attribute
		      /// </summary>
		      public string Tooltip
		      {
			        get { return m_Tooltip; }
			        set { m_Tooltip = value; m_IsTooltipDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets DefaultMode attribute
		      /// </summary>
		      public bool DefaultMode
		      {
			        get { return m_DefaultMode; }
			        set { m_DefaultMode = value; m_IsDefaultModeDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets Layout attribute
		      /// </summary>
		      public string Layout
		      {
			        get { return m_Layout; }
			        // Any string is accepted. LayoutValue lists the known values, and the default
			        // "Bottom" is one of them, but the setter does not check against them.
			        set { m_Layout = value; m_IsLayoutDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets Image attribute
		      /// </summary>
		      public Image Image
		      {
			        // Resolves the image lazily from the stored reference on first read, through
			        // Settings.Model, and caches it. After LoadFrom only the reference is set, so
			        // the first read needs the element attached to a parent chain that reaches the
			        // settings.
			        get { if (m_Image == null && m_ImageReference != null) { m_Image = (Image)m_ImageReference.GetKBObject(this.Settings.Model); } return m_Image; }
			        // Keeps the object, a fresh reference to it and its name in step; null clears
			        // all three. In both cases the flag becomes false.
			        set { m_Image = value; m_ImageReference = (value != null ? new KBObjectReference(value) : null); 
                                      m_ImageName = (value != null ? value.Name : null);
			                        m_IsImageDefault = false; }
		      }
              /// <summary>
              /// Gets Image name
              /// </summary>
              public string ImageName 
              { 
                  // After a load only the reference is known, so the name is looked up from the
                  // model once and cached. An image set through the setter already carries its
                  // name.
                  get 
                  { 
                      if (m_ImageName == null && m_ImageReference != null) 
                          m_ImageName = m_ImageReference.GetName(Settings.Model); 
                      
                      return m_ImageName; 
                  } 
              }

		      /// <summary>
		      /// Gets or sets DisabledImage attribute
		      /// </summary>
		      public Image DisabledImage
		      {
			        // The same lazy resolution as Image, using the disabled-image reference.
			        get { if (m_DisabledImage == null && m_DisabledImageReference != null) { m_DisabledImage = (Image)m_DisabledImageReference.GetKBObject(this.Settings.Model); } return m_DisabledImage; }
			        set { m_DisabledImage = value; m_DisabledImageReference = (value != null ? new KBObjectReference(value) : null); 
                                      m_DisabledImageName = (value != null ? value.Name : null);
			                        m_IsDisabledImageDefault = false; }
		      }
              /// <summary>
              /// Gets DisabledImage name
              /// </summary>
              public string DisabledImageName 
              { 
                  get 
                  { 
                      // Resolved and cached the same way as ImageName.
                      if (m_DisabledImageName == null && m_DisabledImageReference != null) 
                          m_DisabledImageName = m_DisabledImageReference.GetName(Settings.Model); 
                      
                      return m_DisabledImageName; 
                  } 
              }

		      /// <summary>
		      /// Gets or sets ImageClass attribute
		      /// </summary>
		      public string ImageClass
		      {
			        get { return m_ImageClass; }
			        set { m_ImageClass = value; m_IsImageClassDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets AlternateText attribute
		      /// </summary>
		      public string AlternateText
		      {
			        get { return m_AlternateText; }
			        set { m_AlternateText = value; m_IsAlternateTextDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets ButtonClass attribute
		      /// </summary>
		      public string ButtonClass
		      {
			        get { return m_ButtonClass; }
			        set { m_ButtonClass = value; m_IsButtonClassDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets ShowActionOnlyIfAvailable attribute
		      /// </summary>
		      public bool ShowActionOnlyIfAvailable
		      {
			        get { return m_ShowActionOnlyIfAvailable; }
			        set { m_ShowActionOnlyIfAvailable = value; m_IsShowActionOnlyIfAvailableDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets ShowInExtraSmall attribute
		      /// </summary>
		      public bool ShowInExtraSmall
		      {
			        // The four ShowIn flags default to true. LoadFrom and SaveTo use lowercase
			        // keys for them, such as "showInExtraSmall".
			        get { return m_ShowInExtraSmall; }
			        set { m_ShowInExtraSmall = value; m_IsShowInExtraSmallDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets ShowInSmall attribute
		      /// </summary>
		      public bool ShowInSmall
		      {
			        get { return m_ShowInSmall; }
			        set { m_ShowInSmall = value; m_IsShowInSmallDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets ShowInMedium attribute
		      /// </summary>
		      public bool ShowInMedium
		      {
			        get { return m_ShowInMedium; }
			        set { m_ShowInMedium = value; m_IsShowInMediumDefault = false; }
		      }

		      /// <summary>
		      /// Gets or sets ShowInLarge attribute
		      /// </summary>
		      public bool ShowInLarge
		      {
			        get { return m_ShowInLarge; }
			        set { m_ShowInLarge = value; m_IsShowInLargeDefault = false; }
		      }

              /// <summary>
              /// Default values of class <see cref="GarmeLin.RaltaVio.SettingsActionElement.LayoutValue"/>
              /// </summary>
              public static class LayoutValue
              {
                  /// <summary>
                  /// Some stored values differ from their constant names: TopRight is "Top (Right)"
                  /// and GridAssociatedLeft is "Grid-Associated (Left)". Compare against the
                  /// constants rather than the names.
                  /// </summary>
                  public const string Bottom = "Bottom";
                  public const string Top = "Top";
                  public const string TopRight = "Top (Right)";
                  public const string TopLeft = "Top (Left)";
                  public const string InGrid = "InGrid";
                  public const string GridAssociatedLeft = "Grid-Associated (Left)";
                  public const string GridAssociatedRight = "Grid-Associated (Right)";
              }

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="GarmeLin.RaltaVio.SettingsActionElement"/> class. (Element = Action)
            /// </summary>
            public SettingsActionElement() { Initialize(); }
	          /// <summary>
	          /// Sets every attribute to its default with the flag true: empty strings for texts
	          /// and classes, "Bottom" for Layout, no images, false for DefaultMode and
	          /// ShowActionOnlyIfAvailable, and true for the four ShowIn flags.
	          /// </summary>
	          public void Initialize()
	          {
                  m_ElementName = "<Unknown>";

			            // Initialization of SettingsActionElement elements attributes
			            m_Caption = "";
			            m_IsCaptionDefault = true;
			            m_Tooltip = "";
			            m_IsTooltipDefault = true;
			            m_DefaultMode = false;
			            m_IsDefaultModeDefault = true;
			            m_Layout = "Bottom";
			            m_IsLayoutDefault = true;
			            // The object, reference and name are all cleared, so the lazy getters have
			            // nothing to resolve until a load or a set.
			            m_Image = null;
			            m_ImageReference = null;
            m_ImageName = null;
			            m_IsImageDefault = true;
			            m_DisabledImage = null;
			            m_DisabledImageReference = null;
            m_DisabledImageName = null;
			            m_IsDisabledImageDefault = true;
			            m_ImageClass = "";
			            m_IsImageClassDefault = true;
			            m_AlternateText = "";
			            m_IsAlternateTextDefault = true;
			            m_ButtonClass = "";
			            m_IsButtonClassDefault = true;
			            m_ShowActionOnlyIfAvailable = false;
			            m_IsShowActionOnlyIfAvailableDefault = true;
			            m_ShowInExtraSmall = true;
			            m_IsShowInExtraSmallDefault = true;
			            m_ShowInSmall = true;
			            m_IsShowInSmallDefault = true;
			            m_ShowInMedium = true;
			            m_IsShowInMediumDefault = true;
			            m_ShowInLarge = true;
			            m_IsShowInLargeDefault = true;
			            // End of initialization of SettingsActionElement elements attributes
			        }
            #endregion

            #region Parent and navigation properties

            /// <summary>
            /// Gets Settings
            /// </summary>
            public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }

            /// <summary>
            /// Gets the object's parent
            /// </summary>
            public SettingsStandardActionsElement Parent
            {
                get { return m_Parent; }
                // Actions belong to a standard-actions element rather than directly to the
                // settings; Settings walks up through it.
                internal set { m_Parent = value; }
            }

            #region IRaltaVioSettingsElement Members

            IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return this.Parent; } }

            #endregion

            #endregion

            #region Operations

            #region Properties


            /// <summary>
            /// Gets the Element's name.
            /// </summary>
            internal string ElementName { get { return m_ElementName; } }

                           
          
          
            /// <summary>
            /// Gets the node's internal path.
            /// </summary>
            public string InternalPath
            {
                get { return m_InternalPath; }
                internal set { m_InternalPath = value; }
            }
            #endregion
         
            #region Serialization

            /// <summary>
            /// Loads a node of type "Action". Images are read only as references, and the Image
            /// objects and names stay null until the lazy getters resolve them.
            /// </summary>
            internal void LoadFrom(PatternInstanceElement element)
            {
                this.InternalPath = element.InternalPath;
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element.Type != "Action")
                    throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                        this.GetType().FullName, "Action"));

                this.Initialize();

                m_ElementName = element.Name;

                // Loading attributes
                  
                m_Caption = element.Attributes.GetPropertyValue<string>("Caption");
                m_IsCaptionDefault = element.Attributes.IsPropertyDefault("Caption");
                          
                  
                m_Tooltip = element.Attributes.GetPropertyValue<string>("Tooltip");
                m_IsTooltipDefault = element.Attributes.IsPropertyDefault("Tooltip");
                          
                  
                m_DefaultMode = element.Attributes.GetPropertyValue<bool>("DefaultMode");
                m_IsDefaultModeDefault = element.Attributes.IsPropertyDefault("DefaultMode");
                          
                  
                // Layout uses the key "layout" here and in SaveTo; the spelling must stay the same
                // in both.
                m_Layout = element.Attributes.GetPropertyValue<string>("layout");
                m_IsLayoutDefault = element.Attributes.IsPropertyDefault("layout");
                          
                
                // Only the reference is kept; the Image itself and its name stay null from
                // Initialize.
                m_ImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("ImageReference");
                m_IsImageDefault = element.Attributes.IsPropertyDefault("Image");
                          
                
                m_DisabledImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("DisabledImageReference");
                m_IsDisabledImageDefault = element.Attributes.IsPropertyDefault("DisabledImage");
                          
                  
                m_ImageClass = element.Attributes.GetPropertyValue<string>("ImageClass");
                m_IsImageClassDefault = element.Attributes.IsPropertyDefault("ImageClass");
                          
                  
                m_AlternateText = element.Attributes.GetPropertyValue<string>("AlternateText");
                m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("AlternateText");
                          
                  
                m_ButtonClass = element.Attributes.GetPropertyValue<string>("ButtonClass");
                m_IsButtonClassDefault = element.Attributes.IsPropertyDefault("ButtonClass");
                          
                  
                // From here on the keys of the boolean display attributes start with a lowercase
                // letter, unlike Caption or ImageClass.
                m_ShowActionOnlyIfAvailable = element.Attributes.GetPropertyValue<bool>("showActionOnlyIfAvailable");
                m_IsShowActionOnlyIfAvailableDefault = element.Attributes.IsPropertyDefault("showActionOnlyIfAvailable");
                          
                  
                m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
                m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");
                          
                  
                m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
                m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");
                          
                  
                m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
                m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");
                          
                  
                m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
                m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");
                          
            }

            /// <summary>
            /// Writes the non-default attributes after clearing the node. Images are written as
            /// their KBObjectReference under the keys ending in "Reference", which are the keys
            /// LoadFrom reads back.
            /// </summary>
            internal void SaveTo(PatternInstanceElement element)
            {
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element.Type != "Action")
                    throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                        this.GetType().FullName, "Action"));

            
                element.Initialize();

                // Saving attributes
                element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
                
                SaveAttribute(element, "Caption", m_Caption, m_IsCaptionDefault);
                SaveAttribute(element, "Tooltip", m_Tooltip, m_IsTooltipDefault);
                SaveAttribute(element, "DefaultMode", m_DefaultMode, m_IsDefaultModeDefault);
                SaveAttribute(element, "layout", m_Layout, m_IsLayoutDefault);
                SaveAttribute(element, "ImageReference", m_ImageReference, m_IsImageDefault);
                SaveAttribute(element, "DisabledImageReference", m_DisabledImageReference, m_IsDisabledImageDefault);
                SaveAttribute(element, "ImageClass", m_ImageClass, m_IsImageClassDefault);
                SaveAttribute(element, "AlternateText", m_AlternateText, m_IsAlternateTextDefault);
                SaveAttribute(element, "ButtonClass", m_ButtonClass, m_IsButtonClassDefault);
                SaveAttribute(element, "showActionOnlyIfAvailable", m_ShowActionOnlyIfAvailable, m_IsShowActionOnlyIfAvailableDefault);
                SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
                SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
                SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
                SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);
                
                this.InternalPath = element.InternalPath;
                element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
            }

           /// <summary>
           /// Follows the same rule as the other classes. For ImageReference, a null reference is
           /// skipped even when the flag is false, as happens after Image is set to null.
           /// </summary>
           private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
            {
                if (!isAttDefault && attValue != null)
                    element.Attributes.SilentSetPropertyValue(attName, attValue);
            }

            #endregion

            #region Clone support

			 /// <summary>
			 /// Copies every attribute through its setter, which clears each default flag on the
			 /// clone. Reading Image and DisabledImage resolves them first, so a source loaded from
			 /// an element must be attached for Settings.Model to be reached. The clone gets new
			 /// references built from the resolved images.
			 /// </summary>
			 public SettingsActionElement Clone()
			{
			   SettingsActionElement cloned = new SettingsActionElement();
			   cloned.Caption = this.Caption;
			   cloned.Tooltip = this.Tooltip;
			   cloned.DefaultMode = this.DefaultMode;
			   cloned.Layout = this.Layout;
			    cloned.Image = this.Image;
			    cloned.DisabledImage = this.DisabledImage;
			   cloned.ImageClass = this.ImageClass;
			   cloned.AlternateText = this.AlternateText;
			   cloned.ButtonClass = this.ButtonClass;
			   cloned.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			   cloned.ShowInExtraSmall = this.ShowInExtraSmall;
			   cloned.ShowInSmall = this.ShowInSmall;
			   cloned.ShowInMedium = this.ShowInMedium;
			   cloned.ShowInLarge = this.ShowInLarge;
			  return cloned;
			}

            #region IRaltaVioSettingsElement Members
            IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return this.Clone(); }


            #endregion

            #endregion

            #region GetElement
            /// <summary>
            /// Actions have no children: the empty path returns this element, and anything else
            /// throws naming its first segment.
            /// </summary>
            internal object GetElement(List<string> path)
            {
                if (path.Count == 0)
                    return this;
                string name = path[0];
              
                throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
            }
            #endregion

            #region ToString

            public override string ToString()
            {
                // Shows the loaded element name, or "<Unknown>" for an action that was never
                // loaded, such as a clone.
                return string.Format(CultureInfo.CurrentCulture, "{0}", ElementName);
            }

            #endregion
           
            #endregion

            #region Properties

            #region Settings members

            #endregion			

            #region Attributes members

			private string m_Caption;
			private bool m_IsCaptionDefault; 

			private string m_Tooltip;
			private bool m_IsTooltipDefault; 

			private bool m_DefaultMode;
			private bool m_IsDefaultModeDefault; 

			private string m_Layout;
			private bool m_IsLayoutDefault; 

			/// <summary>
			/// The image is kept in three forms: the resolved object, the reference saved to the
			/// element and the cached name. The getters fill in the object and the name from the
			/// reference on demand.
			/// </summary>
			private Image m_Image;
			private KBObjectReference m_ImageReference;
            private string m_ImageName;
			private bool m_IsImageDefault; 

			/// <summary>
			/// The disabled image is kept in the same three forms as the image.
			/// </summary>
			private Image m_DisabledImage;
			private KBObjectReference m_DisabledImageReference;
            private string m_DisabledImageName;
			private bool m_IsDisabledImageDefault; 

			private string m_ImageClass;
			private bool m_IsImageClassDefault; 

			private string m_AlternateText;
			private bool m_IsAlternateTextDefault; 

			private string m_ButtonClass;
			private bool m_IsButtonClassDefault; 

			private bool m_ShowActionOnlyIfAvailable;
			private bool m_IsShowActionOnlyIfAvailableDefault; 

			private bool m_ShowInExtraSmall;
			private bool m_IsShowInExtraSmallDefault; 

			private bool m_ShowInSmall;
			private bool m_IsShowInSmallDefault; 

			private bool m_ShowInMedium;
			private bool m_IsShowInMediumDefault; 

			private bool m_ShowInLarge;
			private bool m_IsShowInLargeDefault; 

			#endregion			

			#region Children members
			#endregion

            #region Navigation properties members
            /// <summary>
            /// Typed as the standard-actions element, unlike the other classes here, whose parent
            /// is the settings object.
            /// </summary>
            private SettingsStandardActionsElement m_Parent;
            #endregion

            #region Local members


            /// <summary>
            /// Name of the element last loaded; ToString returns it.
            /// </summary>
            protected string m_ElementName;
            #endregion

            #region Serialization members
            private string m_InternalPath;
            #endregion

            #endregion
        }
        #endregion
}
