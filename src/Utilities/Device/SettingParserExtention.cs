/*
 * Static helpers that turn raw setting content into strings for the device settings classes. One
 * joins a list with single spaces; the other looks up a key and substitutes an empty string when
 * the key is missing.
 */
using System.Collections.Generic;
using System.Text;

namespace Utilities.Device
{
    internal class SettingParserExtention
    {
        public static string GetAllSettingValues(List<string> listContent)
        {
            const char SINGLE_SPACE = ' ';
            
            var returnValue = new StringBuilder();

            if (listContent.Count > 0)
            {
                foreach (var content in listContent)
                {
                    returnValue.Append(content).Append(SINGLE_SPACE);
                }

                // TrimEnd removes the trailing separator, and with it any trailing whitespace at
                // the end of the last item.
                return returnValue.ToString().TrimEnd();
            }
            else
            {
                returnValue.Append(string.Empty);
                return returnValue.ToString();
            }
        }

        public static string GetSettingValue(string settingName, Dictionary<string, string> settingContent)
        {
            string value = string.Empty;

            // A null dictionary is checked before TryGetValue is called on it. A key that maps to
            // null returns null.
            if (settingContent != null && settingContent.TryGetValue(settingName, out value))
            {
                return value;
            }

            return string.Empty;
        }
    }

}
