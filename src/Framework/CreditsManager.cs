/*
 * Loads a tab-separated credits file into a list of entries and can print them to the Unity log.
 * Each row needs at least four columns and an integer in column 1, and rows failing either check
 * are dropped. Column 2 holds comma-separated names and column 3 a title, and which of them are
 * non-empty decides the entry's type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelmeLor.Framework {
	public static class CreditsManager {

		public static List<CreditsEntryData> credits;

		static string _creditsFilePath = "Credits/Credits";
		static string _creditsLineMarker = "<!>";

		public static void Init() {

			string[][] creditsData = CSVLoader.LoadFile(_creditsFilePath, CSVSeparatedOption.Tab, _creditsLineMarker);

			if (creditsData != null && creditsData.Length > 0) {
				
				credits = new List<CreditsEntryData>();

				for (int i = 0; i < creditsData.Length; i++) {
					
					int value = 0;
					// Short rows fail the length check before column 1 is read.
					bool success = creditsData[i].Length >= 4 && int.TryParse(creditsData[i][1], out value);

					if (success) {

						CreditsEntryData entryData = new CreditsEntryData();

						//empty
						//single
						//double

						entryData.value = value;

						string textNamesUnfilter = TextFilter(creditsData[i][2].Trim());
						string textTitleUnfilter = TextFilter(creditsData[i][3].Trim());
						bool textNameExists = !string.IsNullOrEmpty(textNamesUnfilter);
						bool textTitleExists = !string.IsNullOrEmpty(textTitleUnfilter);

						// A title with no names falls into the Empty case below; names with no
						// title become a Single line whose textTitle holds the names text.
						if (textNameExists && textTitleExists) {

							entryData.type = CreditsLineType.Double;
							entryData.textTitle = textTitleUnfilter;
							entryData.textNames = textNamesUnfilter.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

							for (int j = 0; j < entryData.textNames.Length; j++) {
								entryData.textNames[j] = entryData.textNames[j].Trim();
							}

						} else if (textNameExists && !textTitleExists) {

							entryData.type = CreditsLineType.Single;
							entryData.textTitle = textNamesUnfilter;

						} else {
							entryData.type = CreditsLineType.Empty;
						}

						credits.Add(entryData);

					}

				}
			}

		}

		/// <summary>
		/// Requires Init to have run with data, since otherwise credits is null. For Empty entries
		/// value counts blank lines plus one, so 0 logs one line; for the others it counts leading
		/// asterisks, so value 2 with "Art" gives "**Art".
		/// </summary>
		public static void PrintCredits() {
			
			//print out due to Log full problem :(

			for (int l = 0; l < credits.Count; l++) {

				switch (credits[l].type) {

				case CreditsLineType.Empty:

					for (int a = 0; a <= credits[l].value; a++) {
						Debug.Log(string.Empty);
					}

					break;

				case CreditsLineType.Single:

					string s = credits[l].textTitle;
					for (int a = 0; a < credits[l].value; a++) { s = "*" + s; }
					Debug.Log(s);

					break;

				case CreditsLineType.Double:

					string d = credits[l].textTitle;
					for (int a = 0; a < credits[l].value; a++) { d = "*" + d; }

					for (int b = 0; b < credits[l].textNames.Length; b++) {
						d += ("\n" + credits[l].textNames[b]);
					}

					Debug.Log(d);

					break;

				}
			
			}

		}

		public static string TextFilter(string text) {

			// Quotes are stripped only when the text both starts and ends with one, and [BR]
			// becomes a newline; e.g. a quoted A[BR]B yields A, a newline, then B.
			if (text.StartsWith("\"") && text.EndsWith("\"")) {
				text = text.Substring(1, text.Length - 2);
			}

			text = text.Replace("[BR]", "\n");

			return text;
		}

	}

	public class CreditsEntryData {

		public CreditsLineType type;
		public int value;
		public string textTitle;
		public string[] textNames;

	}

}
