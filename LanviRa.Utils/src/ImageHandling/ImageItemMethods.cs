using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.ImageHandling
{
    public static class ImageItemMethods
    {
        /// <summary>
        /// A null options dictionary counts as equal only when the item has no options of its own.
        /// Otherwise both sides must hold the same keys and values; keys ignore case on the item's
        /// side, and values are compared exactly.
        /// </summary>
        public static bool EqualOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            Dictionary<string, string> currentOptions = imgItem.GetOptions();

            if (options == null)
                return currentOptions.Count == 0;

            return options.All(x => currentOptions.ContainsKey(x.Key) && currentOptions[x.Key] == x.Value)
                && currentOptions.All(x => options.ContainsKey(x.Key) && options[x.Key] == x.Value);
        }

        public static Dictionary<string, string> GetOptions(this ImageItem imgItem)
        {
            //IDEs use the options in order to filter and find the best match
            //for a given context, so properly inspecting this property is
            //important.
            Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The stored text has the form "key:value,key:value". Entries without a colon are
            // skipped, anything after a second colon is dropped, and for a repeated key the first
            // one wins.
            string[] opts = imgItem.Options.Split(',');
            foreach (string s in opts)
            {
                string[] opt = s.Split(':');
                if (opt.Length >= 2 && !options.ContainsKey(opt[0]))
                    options.Add(opt[0], opt[1]);
            }

            return options;
        }

        public static void SetOption(this ImageItem imgItem, string optionName, string optionValue)
        {
            SetOption(imgItem, imgItem.GetOptions(), optionName, optionValue);
        }

        public static void SetOption(this ImageItem imgItem, Dictionary<string, string> options, string optionName, string optionValue)
        {
            //Options, although contained in a single property, are separated by commas
            //and become a <property> - <value> pair.

            if (String.IsNullOrWhiteSpace(optionValue))
            {
                // A blank value removes the option instead of storing an empty value.
                if (options.ContainsKey(optionName))
                    options.Remove(optionName);
            }
            else
            {
                options[optionName] = optionValue;
            }

            SetOptions(imgItem, options);
        }

        public static void UpsertOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            if (options == null || options.Count == 0)
                return;

            Dictionary<string, string> currentOptions = imgItem.GetOptions();

            foreach (var opt in options)
            {
                // A blank value deletes an existing key, but a blank value for a key that is not
                // present is added as it stands.
                if (currentOptions.ContainsKey(opt.Key) && string.IsNullOrWhiteSpace(opt.Value))
                    currentOptions.Remove(opt.Key);
                else
                    currentOptions[opt.Key] = opt.Value;
            }

            SetOptions(imgItem, currentOptions);
        }

        public static void SetOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            // With no options left the property is reset to its default instead of being stored as
            // an empty string.
            if (options.Count == 0)
                imgItem.Image.ResetProperty("DesignSystemOptions");
            else
                Artech.Genexus.Common.Properties.SINGLEIMAGE.SetOptions(imgItem.Image, string.Join(",", options.Select(x => $"{x.Key}:{x.Value}")));
        }
    }
}
