/*
 * Splits CSV text into rows of string fields. The private Read walks the text one character at a
 * time, building the current field in a StringBuilder and the current row in a shared list, and
 * hands each finished row to a callback. The public Read copies each row into an array and drops
 * rows whose fields are all blank. Quotes switch on a quoted state in which commas and newlines
 * are kept as field text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class CSVReader {

    /// <summary>
    /// The list passed in is reused and cleared once the callback returns, so a callback must copy
    /// it to keep it.
    /// </summary>
    public delegate void ReadLineDelegate(int line_index, List<string> line);

    public static string[][] Read(string contents)
    {
        List<string[]> elements = new List<string[]>();
        // The index is ignored here; it counts every row handed over, blank ones included.
        Read(contents, (int index, List<string> line) => {
             // A blank line arrives as a single empty field, so this skips it; "a\n\nb" yields two
             // rows.
             if (!line.All(x => x.Trim().Length == 0)) {
                 // ToArray copies the fields, which is needed because the reader clears the same
                 // list after this returns.
                 elements.Add(line.ToArray());
             }
        });
        return elements.ToArray();
     }

    static void Read(string contents, ReadLineDelegate line_reader) {
        var content_length = contents.Length;
        var read_index = 0;
        var column_list = new List<string>();
        int line_idex = 0;
        StringBuilder column_builder = new StringBuilder(string.Empty);
        // True between an opening quote and its closing quote; while set, commas and newlines are
        // appended as text.
        bool has_open_token = false;
        while (read_index < content_length) {
            var ch = contents[read_index++];
            switch (ch) {
                case '"':
                    // A quote outside a quoted section opens one even mid-field, and the quote
                    // itself is never stored.
                    if (!has_open_token) {
                        has_open_token = true;
                    } else {
                        // A closing quote as the very last character ends the field and the row
                        // through the comma branch, with ch still the quote.
                        if (read_index == content_length) {
                            has_open_token = false;
                            goto case ',';
                        }
                        // Two quotes in a row inside a quoted field stand for one quote: one is
                        // kept and the second skipped, so a""b gives a"b.
                        if (contents[read_index] == '"') {
                            column_builder.Append("\"");
                            ++read_index;
                        } else {
                            has_open_token = false;
                        }
                    }
                    break;
                // Carriage returns are dropped inside quoted fields as well, so CRLF and LF line
                // endings parse alike.
                case '\r':
                    // Ignore this character and continue reading the next character
                    break;
                case ',':
                case '\n':
                    if (has_open_token) {
                        column_builder.Append(ch);
                    } else {
                        column_list.Add(column_builder.ToString());
                        column_builder.Length = 0;
                        // A comma that is the last character leaves the row to the flush below, which
                        // adds its empty last field; e.g. "a,b," gives a, b and an empty field.
                        if (ch == '\n' || (read_index == content_length && ch != ',')) {
                            // The read_index clause only fires after the closing-quote jump above,
                            // since a newline already matches and a final comma is excluded.
                            line_reader(line_idex++, column_list);
                            column_list.Clear();
                        }
                    }
                    break;
                default:
                    column_builder.Append(ch);
                    break;
            }
        }
        // Flushes a last row not ended by a newline; text ending in a newline leaves both empty,
        // so no extra row is made, and empty input yields no rows.
        if (column_builder.Length > 0 || column_list.Count > 0) {
            column_list.Add(column_builder.ToString());
            line_reader(line_idex++, column_list);
        }
    }
}
