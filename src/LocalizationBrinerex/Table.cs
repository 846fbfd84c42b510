using System;
using System.Collections.Generic;

namespace LocalizationBrinerex
{
  /// <summary>
  /// One language's strings, read from "name=text" lines; "\n" in the text stands for a line break.
  /// Blank lines are skipped and any other line without '=' is refused.
  /// </summary>
  public class Table
  {
    private Dictionary<string, string> strings = new Dictionary<string, string>();

    public Table(string text)
    {
      foreach (string rawLine in text.Split('\n'))
      {
        string line = rawLine.TrimEnd('\r');
        if (line.Trim().Length == 0)
          continue;
        int equals = line.IndexOf('=');
        if (equals <= 0)
          throw new FormatException("Bad localization line: " + line);
        strings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Replace("\\n", "\n");
      }
    }

    public bool HasString(string name)
    {
      return strings.ContainsKey(name);
    }

    public string GetString(string name)
    {
      return strings[name];
    }
  }
}
