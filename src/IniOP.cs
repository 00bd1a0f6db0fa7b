using System;
using System.IO;

namespace BT_Mesh
{
    /// <summary>
    /// Reads ini files in managed code, since Windows' kernel32 is absent under Mono.
    /// </summary>
    public class IniOP
    {
        /// <summary>
        /// Returns the value of key in [section], or "" when the file, the section or the key is
        /// missing. At most size - 1 characters come back.
        /// </summary>
        public static string staticReadValue(string section, string key, string filePath, int size)
        {
            if (!File.Exists(filePath)) return "";
            bool inSection = false;
            foreach (string line in File.ReadAllLines(filePath))
            {
                string text = line.Trim();
                int index = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                    inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                else if (inSection && index > 0 && string.Equals(text.Substring(0, index).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    string value = text.Substring(index + 1).Trim();
                    return value.Length < size ? value : value.Substring(0, Math.Max(size - 1, 0));
                }
            }
            return "";
        }
    }
}
