/*
 * Loads a text resource and turns it into a jagged array of rows and columns. Rows are split on a
 * caller-given marker string and columns on a comma or a tab. It returns null when the resource is
 * not found, and it has no quoting rules, so a separator inside a value always splits it.
 */
using UnityEngine;
using System;

namespace TelmeLor.Framework
{
    public static class CSVLoader
    {
        public static string[][] LoadFile(string resourcePath,
            CSVSeparatedOption option,
            string lineMarker)
        {
            TextAsset textAsset = (TextAsset)Resources.Load(resourcePath);

            if (textAsset == null)
            {
                return null;
            }

            // RemoveEmptyEntries drops empty rows, such as those from consecutive markers, but
            // empty columns inside a row are kept.
            string[] data = textAsset.text.Split(new string[] { lineMarker }, StringSplitOptions.RemoveEmptyEntries);

            string[][] result = new string[data.Length][];

            // Comma is the fallback for any option not handled below.
            char separator = ',';
            switch (option) {
                case CSVSeparatedOption.Comma: separator = ','; break;
                case CSVSeparatedOption.Tab: separator = '\t'; break;
            }

            for (int i = 0; i < data.Length; i++)
            {
                string[] columns = data[i].Split(separator);
                result[i] = new string[columns.Length];
                for (int j = 0; j < columns.Length; j++)
                {
                    result[i][j] = columns[j];
                }
            }

            return result;
        }
    }
}
