/*
 * Parse splits the text into rows of string cells and honours double-quoted cells. ToClassArray
 * then maps those cells onto public fields of T by reflection, converting non-string values with
 * the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Reads CSV text into objects: the header row names the fields, each further row is one object.
/// </summary>
public class CSV
{
  /// <summary>
  /// Header cells that match no public field of T are skipped, and so are cells past the shorter of
  /// the header and the row. Blank non-string cells leave the field at its default, and a value
  /// that cannot convert makes Convert.ChangeType throw.
  /// </summary>
  public static T[] ToClassArray<T> (string text) where T : new()
  {
    List<List<string>> rows = Parse (text);
    List<T> result = new List<T> ();
    for (int r = 1; r < rows.Count; r++) {
      T item = new T ();
      for (int c = 0; c < rows[0].Count && c < rows[r].Count; c++) {
        FieldInfo field = typeof(T).GetField (rows[0][c].Trim ());
        if (field == null) continue;
        string value = rows[r][c];
        // String fields take the cell untrimmed, so surrounding spaces are kept; other types are
        // trimmed before conversion.
        if (field.FieldType == typeof(string))
          field.SetValue (item, value);
        else if (value.Trim () != string.Empty)
          field.SetValue (item, Convert.ChangeType (value.Trim (), field.FieldType, CultureInfo.InvariantCulture));
      }
      result.Add (item);
    }
    return result.ToArray ();
  }

  /// <summary>
  /// A quote toggles quoted mode wherever it appears and is itself dropped. Inside quotes, commas
  /// and line breaks are literal and a doubled quote yields one quote, so a,"b,""c""" gives the
  /// cells a and b,"c".
  /// </summary>
  static List<List<string>> Parse (string text)
  {
    List<List<string>> rows = new List<List<string>> ();
    List<string> row = new List<string> ();
    System.Text.StringBuilder cell = new System.Text.StringBuilder ();
    bool quoted = false;
    for (int i = 0; i < text.Length; i++) {
      char ch = text[i];
      if (quoted) {
        if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') {
          cell.Append ('"');
          i++;
        } else if (ch == '"') {
          quoted = false;
        } else {
          cell.Append (ch);
        }
      } else if (ch == '"') {
        quoted = true;
      } else if (ch == ',') {
        row.Add (cell.ToString ());
        cell.Length = 0;
      } else if (ch == '\n' || ch == '\r') {
        // \r\n counts as one break; a lone \r or \n also ends the row.
        if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
        row.Add (cell.ToString ());
        cell.Length = 0;
        // A blank line is a single empty cell and is dropped, while a line holding only "," has
        // two cells and is kept.
        if (row.Count > 1 || row[0] != string.Empty) rows.Add (row);
        row = new List<string> ();
      } else {
        cell.Append (ch);
      }
    }
    // The last row needs no trailing newline. Empty text gives no rows, so ToClassArray then
    // returns an empty array, as it does for a header alone.
    row.Add (cell.ToString ());
    if (row.Count > 1 || row[0] != string.Empty) rows.Add (row);
    return rows;
  }
}
