/*
 * Extension methods that read and write an image item's options, kept as one comma-separated
 * string of name:value pairs. GetOptions parses that string into a case-insensitive dictionary.
 * The setters change that dictionary and hand it to SetOptions, which joins it back into one
 * string or resets the DesignSystemOptions property when nothing is left. Every write therefore
 * rebuilds the whole string, and pair order follows the dictionary's enumeration order.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
    public static class ImageItemMethods
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EqualOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            Dictionary<string, string> currentOptions = imgItem.GetOptions();
            // A null argument is treated as an empty option set.
            if (options == null)
            {
                return currentOptions.Count == 0;
            }

            // Checks both directions, so a key present on only one side makes the result false;
            // values compare with exact, case-sensitive string equality.
            return options.All(x => currentOptions.ContainsKey(x.Key) && currentOptions[x.Key] == x.Value)
                && currentOptions.All(x => options.ContainsKey(x.Key) && options[x.Key] == x.Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> GetOptions(this ImageItem imgItem)
        {
            Dictionary<string, string> retValue = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Example: "Size:Large,Color:Red" yields {Size: Large, Color: Red}. A piece without a
            // colon is skipped, only the text between the first and second colon becomes the
            // value, and a repeated name keeps its first value.
            foreach (string option in imgItem.Options.Split(','))
            {
                string[] s = option.Split(':');
                if (s.Length >= 2 && !retValue.ContainsKey(s[0]))
                {
                    retValue.Add(s[0], s[1]);
                }
            }
            return retValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetOption(this ImageItem imgItem, string optionName, string optionValue)
        {
            SetOption(imgItem, imgItem.GetOptions(), optionName, optionValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetOption(this ImageItem imgItem, Dictionary<string, string> options, string optionName, string optionValue)
        {
            // Changes the passed dictionary in place before writing it back; a null, empty or
            // whitespace value removes the option instead of storing it.
            if (string.IsNullOrWhiteSpace(optionValue))
            {
                if (options.ContainsKey(optionName))
                {
                    options.Remove(optionName);
                }
            }
            else
            {
                options[optionName] = optionValue;
            }
            imgItem.SetOptions(options);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpsertOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            if (options == null || options.Count == 0)
            {
                return;
            }

            Dictionary<string, string> currentOptions = imgItem.GetOptions();
            foreach (var option in options)
            {
                if (currentOptions.ContainsKey(option.Key) && string.IsNullOrWhiteSpace(option.Value))
                {
                    currentOptions.Remove(option.Key);
                }
                else
                {
                    currentOptions[option.Key] = option.Value;
                }
            }

            imgItem.SetOptions(currentOptions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            if (options.Count == 0)
            {
                imgItem.Image.ResetProperty("DesignSystemOptions");
            }
            else
            {
                SINGLEIMAGE.SetOptions(imgItem.Image, string.Join(",", options.Select(x => x.Key + ":" + x.Value)));
            }
        }
    }
}
