// Stand-in for the fgCSVReader script (Unity community CSV reader): parses CSV text and calls back once per record.
using System.Collections.Generic;
using System.Text;

public class fgCSVReader
{
    public delegate void ReadLineDelegate(int lineIndex, List<string> line);

    // One callback per record, in order (record 0 is the header row). Cells may be quoted ("a,b", "say ""hi""",
    // line breaks inside quotes); empty cells are "". CRLF, LF and CR all end a record; a leading BOM and the empty
    // line after a final line break are ignored.
    public static void LoadFromString(string text, ReadLineDelegate cb)
    {
        if (string.IsNullOrEmpty(text) || cb == null) return;

        int pos = 0;
        int length = text.Length;
        if (text[0] == '\uFEFF') pos = 1;
        if (pos >= length) return;

        int lineIndex = 0;
        List<string> line = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool inQuotes = false;

        while (pos < length)
        {
            char c = text[pos];
            if (inQuotes)
            {
                if (c == '"')
                {
                    if (pos + 1 < length && text[pos + 1] == '"')
                    {
                        cell.Append('"');
                        pos += 2;
                        continue;
                    }
                    inQuotes = false;
                }
                else
                {
                    cell.Append(c);
                }
                pos++;
                continue;
            }

            if (c == '"')
            {
                inQuotes = true;
                pos++;
            }
            else if (c == ',')
            {
                line.Add(cell.ToString());
                cell.Clear();
                pos++;
            }
            else if (c == '\r' || c == '\n')
            {
                pos += (c == '\r' && pos + 1 < length && text[pos + 1] == '\n') ? 2 : 1;
                line.Add(cell.ToString());
                cell.Clear();
                cb(lineIndex++, line);
                line = new List<string>();
            }
            else
            {
                cell.Append(c);
                pos++;
            }
        }

        // The last record when the text does not end with a line break.
        char last = text[length - 1];
        if ((last != '\n' && last != '\r') || inQuotes)
        {
            line.Add(cell.ToString());
            cb(lineIndex, line);
        }
    }
}
