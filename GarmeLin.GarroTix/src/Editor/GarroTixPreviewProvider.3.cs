/*
 * Supplies the preview for one element of a pattern instance. It can build a throwaway copy of an
 * instance that holds only a clone of its "transaction" element, then find the element at the same
 * path in that copy. The overrides return the stored element, its instance and key, and the fixed
 * EntityServices pattern guid. They also resolve a theme object, falling back to the general
 * settings, and build a JSON-like map from grid action names to HTML snippets. Action groups laid
 * out in the grid become metadata records with generated variable names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Design;
using Artech.Architecture.UI.Framework.DevPortal;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services.IDE;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Messages;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.UI.Dialogs;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Utilities;
using Artech.Packages.Patterns.DevPortal;
using Artech.Packages.Patterns.Objects;
using System.Collections;
using Artech.Architecture.Common.EditorModel;
using Artech.Packages.Patterns.UI.Wizards;
using Artech.Packages.Patterns.UI.WizardsSteps;
using Artech.Common.Framework.Navigation;
using Artech.Common.Framework.IO;
using Artech.Architecture.UI.Framework.EditorModel;

using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Patterns;

//Add specific references
using Artech.Architecture.UI.Forms.Properties;
using Artech.Common.Converter;
using Artech.Common.Structure.Selector;
using Artech.Common.UI.Bars;
using Artech.Common.UI.Forms;
using Artech.Common.UI.Tools;
using LanviRa.ThemeEditor;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using LanviRa.Resources;

using LanviRa.Utils.UI.Forms;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// The overrides read m_element and m_instanceKey, so both must be set before any of them is
	/// called.
	/// </summary>
	public abstract class GarroTixPreviewProvider  : Jalnora.SELDAZO.Common.Preview.PatternPreviewProvider
	{
		
		/// <summary>
		/// The returned element belongs to the new dummy instance, not to the instance passed in,
		/// and sits at the same path as instanceElement.
		/// </summary>
		public static PatternInstanceElement CreateAndGetDummyInstanceElement(PatternInstance instance, PatternInstanceElement instanceElement)
		{
			PatternInstance dummyInstance = CreateDummyPatternInstanceFoPreview(instance);
			PatternInstanceElement previewInstanceElement = GetPreviewInstanceElement(dummyInstance, instanceElement);
			return previewInstanceElement;
		}
		
		private static PatternInstanceElement GetPreviewInstanceElement(object instance, object nodeToFind)
		{
			// The match is by the Path string alone, so it works only where the dummy tree mirrors
			// the real one under that path. The casts throw if the arguments are not a
			// PatternInstance and a PatternInstanceElement.
			return ((PatternBasePart)(((PatternInstance)instance).PatternPart)).SelectSingleElement((String)(((PatternInstanceElement)nodeToFind).Path));
		}
		
		/// <summary>
		/// Create a dummy PatternInstance associated to the PatternInstanceElement that is part of a real PatternInstance.
		/// </summary>
		/// <param name="patternInstance">A valid PatternInstance instance.</param>
		public static PatternInstance CreateDummyPatternInstanceFoPreview(PatternInstance patternInstance)
		{
			// The copy uses the same model and always gets the EntityServices pattern guid,
			// whatever pattern the source uses.
			PatternInstance returnValue = new PatternInstance(patternInstance.Model, K2BPattern.EntityServices.Guid);
			// For example, an instance named "Customer" yields "CustomerPreview".
			returnValue.Name = patternInstance.Name + "Preview";
			
			returnValue.Parent = patternInstance.Parent;
			// Parent must be non-null here, or reading its Key throws.
			returnValue.KBObjectKey = patternInstance.Parent.Key;
			PatternInstanceElement rootElement = returnValue.PatternPart.RootElement;
			// Only the "transaction" child is copied. If it is missing, or is not an element, the
			// as-cast yields null and CreateClone throws.
			PatternInstanceElement source = patternInstance.PatternPart.RootElement.SelectSingleElement("transaction") as PatternInstanceElement;
			// The clone is made with rootElement as its parent, yet it still has to be added to
			// Children explicitly.
			PatternInstanceElement newElement = source.CreateClone(rootElement);
			rootElement.Children.Add(newElement);
			
			return returnValue;
		}
		private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
		{
			this.InstanceChanged();
		}
		public override EntityKey GetObjectKey()
		{
			return m_instanceKey;
		}
		public override Guid GetPatternGuid()
		{
			return K2BPattern.EntityServices.Guid;
		}
		
		public override PatternInstance GetPatternInstance()
		{
			return m_element.Instance as PatternInstance;
		}
		public override PatternInstanceElement GetPatternInstanceElement()
		{
			return m_element;
		}
		
		
		
		protected override KBObject GetStyleObject()
		{
			// The theme comes from the instance first, then from the general settings. If neither
			// defines one, the method returns null.
			GarroTixInstance patternInstance = GarroTixInstance.FastLoad(m_element.Instance as PatternInstance);
			
			KBObject returnValue = patternInstance.Theme;
			if (returnValue == null)
			{
				K2BGeneralSettings settings = K2BGeneralSettings.GetK2BGeneralSettings((KBModel)patternInstance.Model);
				string settingPropName = "Theme";
				// Responsive instances read the responsive web theme setting instead of the
				// "Theme" setting.
				if (patternInstance.ShouldGenerateResponsive())
				{
					settingPropName = ResponsiveWebThemeProperty.Instance.Name;
				}
				if (settings.GetPropertyValue<KBObjectReference>(settingPropName) != null)
				{
					returnValue = ((settings.GetPropertyValue<KBObjectReference>(settingPropName)).GetKBObject((KBModel)patternInstance.Model));
				}
			}
			return returnValue;
		}
		
		protected override string GetGridActionsMap()
		{
			var transformations = new Dictionary<string, string>();
			GarroTixSettings settings = GarroTixSettings.Get(((KBObject)m_element.Instance).Model);
			// The literal \\\" emits a backslash and a quote, so these HTML snippets can sit
			// inside the double-quoted values built below.
			var value_update = "<img class=\\\"Image_Action\\\" title=\\\"" + settings.StandardActions.Update.Caption + "\\\" src=\\\"" + this.GetImageUrl(settings.StandardActions.Update.Image) + "\\\">";
			var value_delete = "<img class=\\\"Image_Action\\\" title=\\\"" + settings.StandardActions.Delete.Caption + "\\\" src=\\\"" + this.GetImageUrl(settings.StandardActions.Delete.Image) + "\\\">";

			transformations["Update"] = value_update;
			transformations["Delete"] = value_delete;
			KBObject value_action_image;
			// Only actions whose layout is "InGrid" are added. One named "Update" or "Delete"
			// overwrites the standard entry above.
			foreach (var action in m_element.SelectElements(".//action").Where(e => e.Attributes.GetPropertyValue<string>("layout") == "InGrid"))
			{
				value_action_image = action.Attributes.GetPropertyValue<KBObject>("image");
				if (value_action_image != null)
				{
					transformations[action.Attributes.GetPropertyValue<string>("name")] =
							"<img class=\\\"Image_Action\\\" title=\\\"" + action.Attributes.GetPropertyValue<string>("caption") + "\\\" src=\\\"" + this.GetImageUrl(value_action_image as Jalnora.Genexus.Common.Objects.Image) + "\\\">";
				}
				else
				{
					// Without an image, the action shows as a plain anchor holding its name.
					transformations[action.Attributes.GetPropertyValue<string>("name")] = @"<a>" + action.Attributes.GetPropertyValue<string>("name") + @"</a>";
				}
			}
			// Produces text such as [{name:"Update", value:"<img ...>"},{name:"Export",
			// value:"<a>Export</a>"}], in the dictionary's key order.
			return "[" + string.Join(",", transformations.Keys.Select(k => @"{name:""" + k + @""", value:""" + transformations[k] + @"""}")) + "]";
		}
		
		protected static IEnumerable<ActionGroupPreviewMetadata> ExtractActionGroupMetadata(PatternInstanceElement e)
		{
			// Only "InGrid" groups are kept, and each direct child becomes one item. An item named
			// "Export" gets VariableName "&GroupAction_Export", and its caption falls back to the
			// name when empty. The outer query is lazy, so each enumeration re-reads the element
			// tree.
			return e.SelectElements(".//actionGroup").Where(el => el.Attributes.GetPropertyValue<string>("layout") == "InGrid").Select(el => new ActionGroupPreviewMetadata()
			{
				Caption = el.Attributes.GetPropertyValue<string>("caption"),
				Items = el.Children.Select(item => new ActionGroupItemPreviewMetadata()
				{
					VariableName = "&GroupAction_" + item.Attributes.GetPropertyValue<string>("name"),
					Caption = string.IsNullOrEmpty(item.Attributes.GetPropertyValue<string>("caption")) ? item.Attributes.GetPropertyValue<string>("name") : item.Attributes.GetPropertyValue<string>("caption"),
					Image = item.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.Image>("image")
				})
			.ToList()
			});
		}
		
		
	
	}
	
}
