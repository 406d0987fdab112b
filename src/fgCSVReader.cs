/*
 * Parses CSV text into rows of string fields and hands each row, in order, to a callback.
 * LoadFromString is the only parser: a character-by-character state machine that handles quoted
 * fields, doubled quotes and CRLF line endings. LoadFromFile and the two LoadFromResourceFile
 * overloads only supply the text; the resource loaders treat row 0 as a header and turn each later
 * row into a dictionary keyed by header name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class fgCSVReader {
    /// <summary>
    /// The same list instance is cleared after each call, so a callback must copy it to keep the
    /// values.
    /// </summary>
    public delegate void ReadLineDelegate(int line_index, List<string> line);

    public fgCSVReader()
    { }

    /// <summary>
    /// One dictionary instance is overwritten and passed for every row. Duplicate header names make
    /// Add throw ArgumentException.
    /// </summary>
    public static void LoadFromResourceFile(string file_name, Action<Dictionary<string, string>> line_reader)
    {
        TextAsset file_asset = Resources.Load<TextAsset>(file_name);
        List<string> header = new List<string>();
        Dictionary<string, string> items = new Dictionary<string, string>();
        LoadFromString(file_asset.text, delegate (int line_index, List<string> line) {
            if (line_index == 0) {
                header.AddRange(line);
                foreach (string item in line) {
                    items.Add(item, string.Empty);
                }
            }
            else {
                foreach (string item in header) {
                    items[item] = string.Empty;
                }
                // Missing trailing fields stay empty and extra fields are dropped. For example,
                // header a,b,c with row "1,2" gives {a:"1", b:"2", c:""}, and row "1,2,3,4" drops
                // "4".
                var selected_list = new List<string>(line).Take(header.Count).Select((item, index) => new { value = item, index }).ToList();
                selected_list.ForEach(item => {
                    items[header[item.index]] = item.value;
                });
                line_reader(items);
            }
        });
    }
    /// <summary>
    /// Same as the overload above, but decodes the raw asset bytes with the given encoding instead
    /// of using TextAsset.text.
    /// </summary>
    public static void LoadFromResourceFile(string file_name, Encoding encoding, Action<Dictionary<string, string>> line_reader)
    {
        TextAsset file_asset = Resources.Load<TextAsset>(file_name);
        string file_contents = encoding.GetString(file_asset.bytes);
        List<string> header = new List<string>();
        Dictionary<string, string> items = new Dictionary<string, string>();
        LoadFromString(file_contents, delegate (int line_index, List<string> line) {
            if (line_index == 0) {
                header.AddRange(line);
                foreach (string item in line) {
                    items.Add(item, string.Empty);
                }
            }
            else {
                foreach (string item in header) {
                    items[item] = string.Empty;
                }
                var selected_list = new List<string>(line).Take(header.Count).Select((item, index) => new { value = item, index }).ToList();
                selected_list.ForEach(item => {
                    items[header[item.index]] = item.value;
                });
                line_reader(items);
            }
        });
    }

    public static void LoadFromFile(string file_name, ReadLineDelegate line_reader)
    {
        string file_contents = File.ReadAllText(file_name);
        LoadFromString(file_contents, line_reader);
    }
    public static void LoadFromString(string file_contents, ReadLineDelegate line_reader)
    {
        int limit = file_contents.Length;
        int index = 0;

        List<string> line_buffer = new List<string>();
        int line_index = 0;
        StringBuilder column_buffer = new StringBuilder(string.Empty);

        bool is_inside_quote = false;

        while (index < limit) {
            char c = file_contents[index++];

            switch (c) {
            // Outside quotes, a quote opens quoting; inside, a doubled quote adds one literal
            // quote and any other quote closes quoting.
            case '"':
                if (!is_inside_quote) {
                    is_inside_quote = true;
                    continue;
                }
                // A closing quote as the final character falls through to the field-end code,
                // which emits the last field and row because index equals limit.
                if (index == limit) {
                    is_inside_quote = false;
                    break;
                }
                if (file_contents[index] == '"') {
                    column_buffer.Append("\"");
                    index++;
                }
                else {
                    is_inside_quote = false;
                }
                continue;

            // Carriage returns are dropped everywhere, even inside quotes, so CRLF input parses
            // like LF input.
            case '\r':
                continue;

            case ',':
                break;

            case '\n':
                break;

            default:
                column_buffer.Append(c);
                continue;
            }

            // Inside quotes, commas and newlines are kept as field text.
            if (is_inside_quote) {
                column_buffer.Append(c);
            } else {
                line_buffer.Add(column_buffer.ToString());
                column_buffer.Length = 0;
                // A trailing comma does not end the row here. For "a,b," the loop below appends an
                // empty last field, giving ["a","b",""].
                if (c == '\n' || (index == limit && c != ',')) {
                    line_reader(line_index++, line_buffer);
                    line_buffer.Clear();
                }
            }
        }

        // Emits a final row that has no trailing newline. After "a\n", both buffers are empty, so
        // no empty row is produced.
        if (column_buffer.Length > 0 || line_buffer.Count > 0) {
            line_buffer.Add(column_buffer.ToString());
            line_reader(line_index++, line_buffer);
            line_buffer.Clear();
        }
    }
}
