/*
 * Holds four sections of the pattern settings (template, theme, grid and labels) as objects that
 * read from and write to PatternInstanceElement nodes. A section loads by resetting itself with
 * Initialize and then copying attributes or child nodes. It saves by reinitializing the target
 * node and writing back only the values that are marked as not default, tracked by one flag per
 * value. Theme and grid each own one child section whose Parent points back at them, and
 * GetElement walks a list of path segments down this tree, consuming the list as it goes.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework;

namespace GarmeLin.ValriRex
{
   #region SettingsTemplateElement

   /// <summary>
   /// Carries three rule-generation switches. Each value has a companion flag that stays true while
   /// the value counts as default and turns false once the value is assigned or loaded as explicit;
   /// SaveTo uses that flag to decide whether to write the value.
   /// </summary>
   public class SettingsTemplateElement : IValriRexSettingsElement
   {
      /// <summary>
      /// Name of the node last loaded; "&lt;Unknown&gt;" until LoadFrom runs.
      /// </summary>
      protected string m_ElementName;

      bool m_RequiredRulesOnlyForWeb;
      bool m_IsRequiredRulesOnlyForWebDefault;
      bool m_GenerateAcceptRules;
      bool m_IsGenerateAcceptRulesDefault;
      bool m_DescriptionAttributeRequiredByDefault;
      bool m_IsDescriptionAttributeRequiredByDefaultDefault;
      ValriRexSettings m_Parent;
      string m_InternalPath;

      #region Constructor & Initialize

      public SettingsTemplateElement()
      {
         Initialize();
      }

      /// <summary>
      /// Restores the built-in values and marks all three as default. LoadFrom calls it first so
      /// that nothing from earlier state survives a reload.
      /// </summary>
      public void Initialize()
      {
         m_ElementName = "<Unknown>";

         m_RequiredRulesOnlyForWeb = false;
         m_IsRequiredRulesOnlyForWebDefault = true;
         m_GenerateAcceptRules = true;
         m_IsGenerateAcceptRulesDefault = true;
         m_DescriptionAttributeRequiredByDefault = false;
         m_IsDescriptionAttributeRequiredByDefaultDefault = true;
      }

      #endregion

      #region Tree Access

      /// <summary>
      /// Reaches the root through the parent; reading it before Parent is set throws
      /// NullReferenceException, which is the case on a new or cloned element.
      /// </summary>
      public ValriRexSettings Settings
      {
         get
         {
            return ((IValriRexSettingsElement)Parent).Settings;
         }
      }

      public ValriRexSettings Parent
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

      /// <summary>
      /// Exposes the same parent through the interface, which is the path Settings uses to climb
      /// the tree.
      /// </summary>
      IValriRexSettingsElement IValriRexSettingsElement.Parent
      {
         get
         {
            return Parent;
         }
      }

      #endregion

      internal string ElementName
      {
         get
         {
            return m_ElementName;
         }
      }

      /// <summary>
      /// Any assignment clears the default flag, even one that repeats the current value. Example:
      /// setting false on a new element keeps the value false, but SaveTo then writes the attribute
      /// as false.
      /// </summary>
      public bool RequiredRulesOnlyForWeb
      {
         get
         {
            return m_RequiredRulesOnlyForWeb;
         }
         set
         {
            m_RequiredRulesOnlyForWeb = value;
            m_IsRequiredRulesOnlyForWebDefault = false;
         }
      }

      public bool GenerateAcceptRules
      {
         get
         {
            return m_GenerateAcceptRules;
         }
         set
         {
            m_GenerateAcceptRules = value;
            m_IsGenerateAcceptRulesDefault = false;
         }
      }

      public bool DescriptionAttributeRequiredByDefault
      {
         get
         {
            return m_DescriptionAttributeRequiredByDefault;
         }
         set
         {
            m_DescriptionAttributeRequiredByDefault = value;
            m_IsDescriptionAttributeRequiredByDefaultDefault = false;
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

      #region Serialization

      /// <summary>
      /// Replaces the whole state from the node. After Initialize, each value and its default flag
      /// are taken from the node's attributes, so an attribute the node reports as default stays
      /// unwritten on the next save.
      /// </summary>
      internal void LoadFrom(PatternInstanceElement element)
      {
         InternalPath = element.InternalPath;

         if (element == null)
            throw new ArgumentNullException("element");

         // Only a node of the template type is accepted; any other type throws before Initialize
         // runs.
         if (element.Type != ValriRexSettings.ELEMENT_Template)
            throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                                                             GetType().FullName, ValriRexSettings.ELEMENT_Template));

         Initialize();

         m_ElementName = element.Name;

         m_RequiredRulesOnlyForWeb = element.Attributes.GetPropertyValue<bool>(ValriRexSettings.ATT_RequiredRulesOnlyForWeb);
         m_IsRequiredRulesOnlyForWebDefault = element.Attributes.IsPropertyDefault(ValriRexSettings.ATT_RequiredRulesOnlyForWeb);
         m_GenerateAcceptRules = element.Attributes.GetPropertyValue<bool>(ValriRexSettings.ATT_GenerateAcceptRules);
         m_IsGenerateAcceptRulesDefault = element.Attributes.IsPropertyDefault(ValriRexSettings.ATT_GenerateAcceptRules);
         m_DescriptionAttributeRequiredByDefault = element.Attributes.GetPropertyValue<bool>(ValriRexSettings.ATT_DescriptionAttributeRequiredByDefault);
         m_IsDescriptionAttributeRequiredByDefaultDefault = element.Attributes.IsPropertyDefault(ValriRexSettings.ATT_DescriptionAttributeRequiredByDefault);
      }

      /// <summary>
      /// Reinitializes the node and writes the non-default values into it. The serializing flag is
      /// set on the node before the writes and reset after them, and the node's internal path is
      /// recorded once the writes are done.
      /// </summary>
      internal void SaveTo(PatternInstanceElement element)
      {
         if (element == null)
            throw new ArgumentNullException("element");

         if (element.Type != ValriRexSettings.ELEMENT_Template)
            throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                                                             GetType().FullName, ValriRexSettings.ELEMENT_Template));

         element.Initialize();
         element.Attributes.SilentSetPropertyValue(Artech.Packages.Patterns.Objects.PatternInstance.PatternInstanceElementIsSerializing, true);

         // Example: a template loaded from a node where GenerateAcceptRules was default skips that
         // attribute here; after GenerateAcceptRules is set to false, the attribute is written as
         // false.
         SaveAttribute(element, ValriRexSettings.ATT_RequiredRulesOnlyForWeb, m_RequiredRulesOnlyForWeb, m_IsRequiredRulesOnlyForWebDefault);
         SaveAttribute(element, ValriRexSettings.ATT_GenerateAcceptRules, m_GenerateAcceptRules, m_IsGenerateAcceptRulesDefault);
         SaveAttribute(element, ValriRexSettings.ATT_DescriptionAttributeRequiredByDefault, m_DescriptionAttributeRequiredByDefault,
                       m_IsDescriptionAttributeRequiredByDefaultDefault);

         InternalPath = element.InternalPath;
         element.Attributes.SilentResetProperty(Artech.Packages.Patterns.Objects.PatternInstance.PatternInstanceElementIsSerializing);
      }

      /// <summary>
      /// Writes nothing for values still marked default or for null values, leaving those
      /// attributes unset on the node.
      /// </summary>
      private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
      {
         if (!isAttDefault && attValue != null)
            element.Attributes.SilentSetPropertyValue(attName, attValue);
      }

      #endregion

      /// <summary>
      /// Copies the three values through the setters, so every default flag on the copy is false
      /// and the copy's SaveTo writes all three. Name, parent and internal path are not copied.
      /// </summary>
      public SettingsTemplateElement Clone()
      {
         SettingsTemplateElement cloneElement = new SettingsTemplateElement();

         cloneElement.RequiredRulesOnlyForWeb = this.RequiredRulesOnlyForWeb;
         cloneElement.GenerateAcceptRules = this.GenerateAcceptRules;
         cloneElement.DescriptionAttributeRequiredByDefault = this.DescriptionAttributeRequiredByDefault;
         

         return cloneElement;
      }

      IValriRexSettingsElement IValriRexSettingsElement.Clone()
      {
         return Clone();
      }

      /// <summary>
      /// The template has no children: an empty path resolves to this element, and any remaining
      /// segment throws with that segment's text.
      /// </summary>
      internal object GetElement(List<string> path)
      {
         if (path.Count == 0)
            return this;

         string childName = path[0];

         throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
      }

      /// <summary>
      /// Returns the node type name, the same string that LoadFrom and SaveTo require.
      /// </summary>
      public override string ToString()
      {
         return ValriRexSettings.ELEMENT_Template;
      }
   }

   #endregion

   #region SettingsThemeElement

   /// <summary>
   /// Settings section for the theme. It holds one transaction-theme child, which Initialize and
   /// the setter never leave null.
   /// </summary>
   public class SettingsThemeElement : IValriRexSettingsElement
   {
      protected string m_ElementName;

      SettingsTransactionThemeElement m_Transaction;
      ValriRexSettings m_Parent;
      string m_InternalPath;

      #region Constructor & Initialize

      public SettingsThemeElement()
      {
         Initialize();
      }

      /// <summary>
      /// Creates a fresh child and links its Parent to this element, so a new or reset theme always
      /// has a child to save and to navigate into.
      /// </summary>
      public void Initialize()
      {
         m_ElementName = "<Unknown>";

         m_Transaction = new SettingsTransactionThemeElement();
         m_Transaction.Parent = this;
      }

      #endregion

      #region Tree Access

      public ValriRexSettings Settings
      {
         get
         {
            return ((IValriRexSettingsElement)Parent).Settings;
         }
      }

      public ValriRexSettings Parent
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

      IValriRexSettingsElement IValriRexSettingsElement.Parent
      {
         get
         {
            return Parent;
         }
      }

      #endregion

      internal string ElementName
      {
         get
         {
            return m_ElementName;
         }
      }

      /// <summary>
      /// Rejects null and relinks the new child's Parent to this element, keeping the child's
      /// upward path to the settings root valid.
      /// </summary>
      public SettingsTransactionThemeElement Transaction
      {
         get
         {
            return m_Transaction;
         }
         set
         {
            if (value == null)
               throw new ArgumentNullException("value");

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

      #region Serialization

      /// <summary>
      /// After the reset, each child node named as the transaction section is loaded into a new
      /// object and installed through the setter. With several such nodes the last one wins; with
      /// none, the fresh child from Initialize stays.
      /// </summary>
      internal void LoadFrom(PatternInstanceElement element)
      {
         InternalPath = element.InternalPath;

         if (element == null)
            throw new ArgumentNullException("element");

         if (element.Type != ValriRexSettings.ELEMENT_Theme)
            throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                                                             GetType().FullName, ValriRexSettings.ELEMENT_Theme));

         Initialize();

         m_ElementName = element.Name;

         foreach (PatternInstanceElement childElement in element.Children)
         {
            if (childElement.Name == ValriRexSettings.ELEMENT_Transaction)
            {
               SettingsTransactionThemeElement settings = new SettingsTransactionThemeElement();
               settings.LoadFrom(childElement);

               Transaction = settings;
            }
         }
      }

      /// <summary>
      /// Reinitializes the node and saves the child into the node's child of the same name, which
      /// is looked up through the Children indexer.
      /// </summary>
      internal void SaveTo(PatternInstanceElement element)
      {
         if (element == null)
            throw new ArgumentNullException("element");

         if (element.Type != ValriRexSettings.ELEMENT_Theme)
            throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                                                             GetType().FullName, ValriRexSettings.ELEMENT_Theme));

         element.Initialize();

         if (m_Transaction != null)
         {
            PatternInstanceElement subElement = element.Children[ValriRexSettings.ELEMENT_Transaction];
            m_Transaction.SaveTo(subElement);
         }

         InternalPath = element.InternalPath;
         element.Attributes.SilentResetProperty(Artech.Packages.Patterns.Objects.PatternInstance.PatternInstanceElementIsSerializing);
      }

      private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
      {
         if (!isAttDefault && attValue != null)
            element.Attributes.SilentSetPropertyValue(attName, attValue);
      }

      #endregion

      /// <summary>
      /// Deep-copies through the child's own Clone; the setter links the copied child to the new
      /// element.
      /// </summary>
      public SettingsThemeElement Clone()
      {
         SettingsThemeElement cloneElement = new SettingsThemeElement();

         cloneElement.Transaction = this.Transaction.Clone();

         return cloneElement;
      }

      IValriRexSettingsElement IValriRexSettingsElement.Clone()
      {
         return Clone();
      }

      /// <summary>
      /// Resolves one segment per level. The first segment is split into a name and an id and
      /// removed from the caller's list, and the rest is handed to the child. Example: with two
      /// segments whose first names the transaction section, the child's GetElement sees a list of
      /// one segment. Any other name throws.
      /// </summary>
      internal object GetElement(List<string> path)
      {
         if (path.Count == 0)
            return this;

         string name;
         int id;

         ValriRexSettings.ParseChildPath(path[0], out name, out id);
         path.RemoveAt(0);

         if (name == ValriRexSettings.ELEMENT_Transaction)
         {
            if (Transaction != null)
               return Transaction.GetElement(path);
         }
         else
         {
            throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", name, GetType()));
         }

         return null;
      }

      public override string ToString()
      {
         return ValriRexSettings.ELEMENT_Theme;
      }
   }

   #endregion

   #region SettingsGridElement

   /// <summary>
   /// Settings section for grids. It has the same shape as the theme section, but its single child
   /// is the transaction grid, found under the literal node name TrnGrid in load, save and path
   /// lookup alike.
   /// </summary>
   public class SettingsGridElement : IValriRexSettingsElement
   {
      protected string m_ElementName;

      SettingsTrnGridElement m_TrnGrid;
      ValriRexSettings m_Parent;
      string m_InternalPath;

      #region Constructor & Initialize

      public SettingsGridElement()
      {
         Initialize();
      }

      public void Initialize()
      {
         m_ElementName = "<Unknown>";

         m_TrnGrid = new SettingsTrnGridElement();
         m_TrnGrid.Parent = this;
      }

      #endregion

      #region Tree Access

      public ValriRexSettings Settings
      {
         get
         {
            return ((IValriRexSettingsElement)Parent).Settings;
         }
      }

      public ValriRexSettings Parent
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

      IValriRexSettingsElement IValriRexSettingsElement.Parent
      {
         get
         {
            return Parent;
         }
      }

      #endregion

      internal string ElementName
      {
         get
         {
            return m_ElementName;
         }
      }

      public SettingsTrnGridElement TrnGrid
      {
         get
         {
            return m_TrnGrid;
         }
         set
         {
            if (value == null)
               throw new ArgumentNullException("value");

            m_TrnGrid = value;
            m_TrnGrid.Parent = this;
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

      #region Serialization

      internal void LoadFrom(PatternInstanceElement element)
      {
         InternalPath = element.InternalPath;

         if (element == null)
            throw new ArgumentNullException("element");

         if (element.Type != ValriRexSettings.ELEMENT_Grid)
            throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                                                             GetType().FullName, ValriRexSettings.ELEMENT_Grid));

         Initialize();

         m_ElementName = element.Name;

         foreach (PatternInstanceElement childElement in element.Children)
         {
            // The name is matched as a literal here, so renaming the node means changing the same
            // string in SaveTo and GetElement too.
            if (childElement.Name == "TrnGrid")
            {
               SettingsTrnGridElement settings = new SettingsTrnGridElement();
               settings.LoadFrom(childElement);

               // Installing through the setter links the loaded child back to this element. If
               // several children match, the last one wins.
               TrnGrid = settings;
            }
         }
      }

      internal void SaveTo(PatternInstanceElement element)
      {
         if (element == null)
            throw new ArgumentNullException("element");

         if (element.Type != ValriRexSettings.ELEMENT_Grid)
            throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                                                             GetType().FullName, ValriRexSettings.ELEMENT_Grid));

         element.Initialize();

         if (m_TrnGrid != null)
         {
            // The child node is looked up by the same literal name that LoadFrom matches.
            PatternInstanceElement subElement = element.Children["TrnGrid"];
            m_TrnGrid.SaveTo(subElement);
         }

         InternalPath = element.InternalPath;
         element.Attributes.SilentResetProperty(Artech.Packages.Patterns.Objects.PatternInstance.PatternInstanceElementIsSerializing);
      }

      private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
      {
         if (!isAttDefault && attValue != null)
            element.Attributes.SilentSetPropertyValue(attName, attValue);
      }

      #endregion

      public SettingsGridElement Clone()
      {
         SettingsGridElement cloneElement = new SettingsGridElement();

         // Deep-copies the grid child, and the setter links the copy to the new element.
         cloneElement.TrnGrid = this.TrnGrid.Clone();

         return cloneElement;
      }

      IValriRexSettingsElement IValriRexSettingsElement.Clone()
      {
         return Clone();
      }

      /// <summary>
      /// Removes the first segment from the caller's list and hands the remainder to TrnGrid; a
      /// segment naming anything else throws.
      /// </summary>
      internal object GetElement(List<string> path)
      {
         if (path.Count == 0)
            return this;

         string name;
         int id;

         ValriRexSettings.ParseChildPath(path[0], out name, out id);
         path.RemoveAt(0);

         if (name == "TrnGrid")
         {
            if (TrnGrid != null)
               return TrnGrid.GetElement(path);
         }
         else
         {
            throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", name, GetType()));
         }

         return null;
      }

      public override string ToString()
      {
         return ValriRexSettings.ELEMENT_Grid;
      }
   }

   #endregion

   #region SettingsLabelsElement

   /// <summary>
   /// Settings section for the texts shown on required fields: a message and a symbol, each paired
   /// with its own default flag in the same way as the template switches.
   /// </summary>
   public class SettingsLabelsElement : IValriRexSettingsElement

   {
      protected string m_ElementName;

      string m_RequiredMessage;
      bool m_IsRequiredMessageDefault;
      string m_RequiredSymbol;
      bool m_IsRequiredSymbolDefault;
      ValriRexSettings m_Parent;
      string m_InternalPath;

      #region Constructor & Initialize

      public SettingsLabelsElement()
      {
         Initialize();
      }

      public void Initialize()
      {
         m_ElementName = "<Unknown>";

         // Built-in values for a new element, both marked as default; LoadFrom replaces both with
         // what the node's attributes return.
         m_RequiredMessage = "K2BT_RequiredAttributeError";
         m_IsRequiredMessageDefault = true;
         m_RequiredSymbol = "*";
         m_IsRequiredSymbolDefault = true;
      }

      #endregion

      #region Tree Access

      public ValriRexSettings Settings
      {
         get
         {
            return ((IValriRexSettingsElement)Parent).Settings;
         }
      }

      public ValriRexSettings Parent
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

      IValriRexSettingsElement IValriRexSettingsElement.Parent
      {
         get
         {
            return Parent;
         }
      }

      #endregion

      internal string ElementName
      {
         get
         {
            return m_ElementName;
         }
      }

      public string RequiredMessage
      {
         get
         {
            return m_RequiredMessage;
         }
         set
         {
            // Any assignment, including one equal to the built-in text, marks the message as
            // explicit so that SaveTo writes it.
            m_RequiredMessage = value;
            m_IsRequiredMessageDefault = false;
         }
      }

      public string RequiredSymbol
      {
         get
         {
            return m_RequiredSymbol;
         }
         set
         {
            m_RequiredSymbol = value;
            m_IsRequiredSymbolDefault = false;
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

      #region Serialization

      /// <summary>
      /// After the reset, both strings and their default flags are read from the node, so a loaded
      /// element carries the node's values rather than the built-in ones.
      /// </summary>
      internal void LoadFrom(PatternInstanceElement element)
      {
         InternalPath = element.InternalPath;

         if (element == null)
            throw new ArgumentNullException("element");

         if (element.Type != ValriRexSettings.ELEMENT_Labels)
            throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                                                             GetType().FullName, ValriRexSettings.ELEMENT_Labels));

         Initialize();

         m_ElementName = element.Name;
         m_RequiredMessage = element.Attributes.GetPropertyValue<string>(ValriRexSettings.ATT_RequiredMessage);
         m_IsRequiredMessageDefault = element.Attributes.IsPropertyDefault(ValriRexSettings.ATT_RequiredMessage);
         m_RequiredSymbol = element.Attributes.GetPropertyValue<string>(ValriRexSettings.ATT_RequiredSymbol);
         m_IsRequiredSymbolDefault = element.Attributes.IsPropertyDefault(ValriRexSettings.ATT_RequiredSymbol);
      }

      internal void SaveTo(PatternInstanceElement element)
      {
         if (element == null)
            throw new ArgumentNullException("element");

         if (element.Type != ValriRexSettings.ELEMENT_Labels)
            throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                                                             GetType().FullName, ValriRexSettings.ELEMENT_Labels));

         element.Initialize();
         element.Attributes.SilentSetPropertyValue(Artech.Packages.Patterns.Objects.PatternInstance.PatternInstanceElementIsSerializing, true);

         // A null string is never written even when it is marked non-default, so setting
         // RequiredMessage to null leaves the attribute absent after the save.
         SaveAttribute(element, ValriRexSettings.ATT_RequiredMessage, m_RequiredMessage, m_IsRequiredMessageDefault);
         SaveAttribute(element, ValriRexSettings.ATT_RequiredSymbol, m_RequiredSymbol, m_IsRequiredSymbolDefault);

         InternalPath = element.InternalPath;
         element.Attributes.SilentResetProperty(Artech.Packages.Patterns.Objects.PatternInstance.PatternInstanceElementIsSerializing);
      }

      private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
      {
         if (!isAttDefault && attValue != null)
            element.Attributes.SilentSetPropertyValue(attName, attValue);
      }

      #endregion

      /// <summary>
      /// Both strings go through the setters, so the copy marks them as explicit and saves them
      /// even when they equal the built-in values.
      /// </summary>
      public SettingsLabelsElement Clone()
      {
         SettingsLabelsElement cloneElement = new SettingsLabelsElement();

         cloneElement.RequiredMessage = this.RequiredMessage;
         cloneElement.RequiredSymbol = this.RequiredSymbol;

         return cloneElement;
      }

      IValriRexSettingsElement IValriRexSettingsElement.Clone()
      {
         return Clone();
      }

      /// <summary>
      /// Labels has no children, so only an empty path resolves; any segment throws with its own
      /// text.
      /// </summary>
      internal object GetElement(List<string> path)
      {
         if (path.Count == 0)
            return this;

         string childName = path[0];

         throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
      }

      public override string ToString()
      {
         return ValriRexSettings.ELEMENT_Labels;
      }
   }

   #endregion
}
