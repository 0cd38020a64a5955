using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads a CSV TextAsset from Resources into one dictionary per data row, keyed by the header
/// cells in their order. Cells holding an integer come back as int, other numbers ("1.1") as
/// float, anything else as its trimmed text; empty and missing cells are "".
/// </summary>
public static class CSVReader
{
    public static List<Dictionary<string, object>> Read(string file)
    {
        TextAsset data = Resources.Load(file) as TextAsset;
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();

        string[] lines = data.text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        if (lines.Length == 0)
        {
            return list;
        }

        List<string> header = SplitLine(lines[0]);
        for (int i = 1; i < lines.Length; i++)
        {
            List<string> values = SplitLine(lines[i]);
            // Blank lines (a trailing newline, or only separators) are not rows.
            if (values.TrueForAll(string.IsNullOrEmpty))
            {
                continue;
            }

            Dictionary<string, object> entry = new Dictionary<string, object>();
            for (int j = 0; j < header.Count; j++)
            {
                string value = j < values.Count ? values[j] : string.Empty;
                entry[header[j]] = ParseValue(value);
            }
            list.Add(entry);
        }
        return list;
    }

    static object ParseValue(string value)
    {
        int n;
        float f;
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
        {
            return n;
        }
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return f;
        }
        return value;
    }

    /// <summary>
    /// Splits on commas outside double quotes; quotes are removed and "" inside quotes is a quote.
    /// </summary>
    static List<string> SplitLine(string line)
    {
        List<string> cells = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"')
            {
                if (quoted && i + 1 < line.Length && line[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else
                {
                    quoted = !quoted;
                }
            }
            else if (c == ',' && !quoted)
            {
                cells.Add(cell.ToString().Trim());
                cell.Length = 0;
            }
            else
            {
                cell.Append(c);
            }
        }
        cells.Add(cell.ToString().Trim());
        return cells;
    }
}
