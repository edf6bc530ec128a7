/*
 * Builds per-language string tables from a tab-separated resource whose rows are delimited by a
 * marker. Row 0 holds language codes and row 1 holds display names, both from column 2 on. Each
 * later row holds a key in column 1 and one translation per language column. Init must run before
 * any lookup: it fills the static tables and then selects English_US, which takes effect only if
 * that language loaded. Lookups return null for an unloaded language or an unknown key, and
 * [DNT:…] segments in the stored text become numbered placeholders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace TelmeLor.Framework
{
    public static class LocalizationManager
    {
        static string _localizationFilePath = "Localization/Localization";
        static string _localizationLineMarker = "<!>";

        static string[] dntSplitFront = new string[] { "[DNT:" };
        static char[] dntSplitBack = new char[] { ']' };

        /// <summary>
        /// Only languages in this list get a table, even when the file has a column for another
        /// valid enum name.
        /// </summary>
        static List<LanguageOption> _languageList = new List<LanguageOption>() {
            LanguageOption.English_US,
            LanguageOption.French,
            LanguageOption.Italian,
            LanguageOption.German,
            LanguageOption.Spanish,
            LanguageOption.Polish,
            LanguageOption.Portuguese,
            LanguageOption.Russian,
            LanguageOption.Japanese
        };

        static Dictionary<LanguageOption, LanguageDictionary> _languageDictionaries
            = new Dictionary<LanguageOption, LanguageDictionary>();

        static LanguageDictionary _currentDictionary = null;

        static LanguageOption _currentLanguage = LanguageOption.Unknown;

        static public LanguageOption CurrentLanguage
        {
            get
            {
                return _currentLanguage;
            }
            set
            {
                // A language with no loaded table is ignored, so the previous language stays
                // selected.
                if (value != _currentLanguage)
                {
                    LanguageDictionary currentDictionary = null;
                    if (_languageDictionaries.TryGetValue(value, out currentDictionary))
                    {
                        _currentLanguage = value;
                        _currentDictionary = currentDictionary;
                    }
                }
            }
        }

        static public List<LanguageDictionary> LanguageDictionaries
        {
            get
            {
                // Each call returns a new list, so changing it leaves the map untouched, while the
                // LanguageDictionary objects in it are shared.
                return new List<LanguageDictionary>(_languageDictionaries.Values);
            }
        }

        static public void Init()
        {
            string[][] csv = CSVLoader.LoadFile(_localizationFilePath, CSVSeparatedOption.Tab, _localizationLineMarker);

            // At least three rows are required (codes, names, one data row); with fewer, no tables
            // are built and CurrentLanguage stays Unknown.
            if (csv != null && csv.Length > 2)
            {
                Dictionary<int, LanguageOption> validLanguageIndexes
                    = new Dictionary<int, LanguageOption>();

                // Columns 0 and 1 are skipped because they are not language columns; column 1
                // carries the key.
                for (int i = 2; i < csv[0].Length; i++)
                {
                    try
                    {
                        LanguageOption languageOption = LanguageOption.Unknown;
                        string langCode = csv[0][i].Trim();
                        if (langCode != string.Empty)
                        {
                            languageOption = LanguageOption.Unknown;
                            // Enum.Parse throws for a name that is not a LanguageOption, and the
                            // empty catch below then skips that column.
                            languageOption = (LanguageOption)Enum.Parse(typeof(LanguageOption), langCode);

                            if (_languageList.Contains(languageOption))
                            {
                                // Records which column feeds which language, so later rows read
                                // only mapped columns.
                                validLanguageIndexes[i] = languageOption;
                                _languageDictionaries[languageOption] = new LanguageDictionary(languageOption);
                            }
                        }
                    }
                    catch (Exception) { }
                }

                for (int i = 2; i < csv[1].Length; i++)
                {
                    LanguageOption languageOption;
                    if (validLanguageIndexes.TryGetValue(i, out languageOption))
                    {
                        _languageDictionaries[languageOption].langName = csv[1][i].Trim();
                    }
                }

                for (int row = 2; row < csv.Length; row++)
                {
                    // Every data row needs at least two columns; rows with an empty key are
                    // skipped.
                    string textName = csv[row][1].Trim();
                    if (textName != string.Empty)
                    {
                        for (int i = 2; i < csv[row].Length; i++)
                        {
                            LanguageOption languageOption;
                            if (validLanguageIndexes.TryGetValue(i, out languageOption))
                            {
                                string textPart = csv[row][i].Trim();
                                // Example: "Say ""hi""[BR]now", with its outer quotes, becomes Say
                                // "hi", a newline, then now, after the quote strip and the two
                                // replacements.
                                if (textPart.StartsWith("\"") && textPart.EndsWith("\""))
                                {
                                    textPart = textPart.Substring(1, textPart.Length - 2);
                                }

                                textPart = textPart.Replace("[BR]", "\n");
                                textPart = textPart.Replace("\"\"", "\"");

                                // When a key is repeated, a later row overwrites the earlier text.
                                _languageDictionaries[languageOption].dictionary[textName] = dntFilter(textPart);
                            }
                        }
                    }
                }
            }

            CurrentLanguage = LanguageOption.English_US;
        }

        /// <summary>
        /// Only prefixes the name and never consults the tables.
        /// </summary>
        static public string GetTextTmp(string name)
        {
            return "TMP_"+name;
        }

        static private string dntFilter(string text)
        {
            // Example: "Hi [DNT:Name], [DNT:3] left" splits into "Hi ", "Name], " and "3] left",
            // which produces "Hi {0}, {1} left".
            string[] strParts = text.Split(dntSplitFront, StringSplitOptions.None);

            if (strParts.Length > 1)
            {
                int count = 0;
                System.Text.StringBuilder newString = new System.Text.StringBuilder();

                // First string is always not containing dnt.
                newString.Append(strParts[0]);

                for (int i = 1; i < strParts.Length; i++)
                {
                    // Splits at the first ']' only, so any later ']' stays in the text.
                    string[] strSubPart = strParts[i].Split(dntSplitBack, 2, StringSplitOptions.None);

                    if (strSubPart.Length > 1)
                    {
                        newString.Append('{');
                        newString.Append(count);
                        newString.Append('}');
                        newString.Append(strSubPart[1]);
                        count++;
                    }
                    else
                    {
                        // A part with no closing ']' is appended without its "[DNT:" marker and
                        // uses no placeholder number.
                        newString.Append(strParts[i]);
                    }
                }

                return newString.ToString();
            }

            return text;
        }

        static public string GetText(string name)
        {
            return GetText(_currentLanguage, name);
        }

        static public string GetText(LanguageOption language, string name)
        {
            LanguageDictionary langDictionary = GetLanguageDictionary(language);

            if (langDictionary != null)
            {
                string text = null;
                langDictionary.dictionary.TryGetValue(name, out text);
                return text;
            }
            return null;
        }

        static public string GetLanguageName(LanguageOption language)
        {
            LanguageDictionary langDictionary = GetLanguageDictionary(language);

            if (langDictionary != null)
            {
                return langDictionary.langName;
            }
            return null;
        }

        static private LanguageDictionary GetLanguageDictionary(LanguageOption language)
        {
            LanguageDictionary langDictionary = null;
            // Reuses the current table when the requested language matches it, and otherwise looks
            // the language up in the map.
            if (_currentDictionary != null && _currentDictionary.language == language)
            {
                langDictionary = _currentDictionary;
            }
            else
            {
                _languageDictionaries.TryGetValue(language, out langDictionary);
            }

            return langDictionary;
        }
    }

    /// <summary>
    /// One language's key-to-text table plus its display name; langName stays "Unknown" when row 1
    /// has no cell for that column.
    /// </summary>
    public class LanguageDictionary
    {
        public LanguageOption language;
        public string langName = "Unknown";
        public Dictionary<string, string> dictionary = new Dictionary<string, string>();

        public LanguageDictionary(LanguageOption langCode)
        {
            language = langCode;
        }
    }

}
