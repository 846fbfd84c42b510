/*
 * Keeps a single shared set of localization tables per language and looks up translated strings in
 * them. Reload first parses bundled Resources text assets and then .txt files from the persistent
 * data folder, each into a Table. A downloaded table goes ahead of a bundled one in its language's
 * list, so its strings win. Lookups try the device's system language first, then English.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace LocalizationBrinerex
{
  public class Translator
  {
    /// <summary>
    /// Created lazily by Instance; the constructor calls Reload, so tables load on first access.
    /// </summary>
    private static Translator instance;
    private const string DEFAULT_LANGUAGE = "English";
    
    /// <summary>
    /// Key is the asset or file name without extension; each list is in search order, and the first
    /// table holding a name supplies the string.
    /// </summary>
    private Dictionary<string, List<Table>> languages;
    
    private Translator()
    {
      Reload();
    }
    
    /**
     * Reloads the localization.
     */
    public void Reload()
    {
      // Replaced rather than cleared, so a reload starts empty and holds only what loads this
      // time.
      languages = new Dictionary<string, List<Table>>();
      LoadDefaults();
      // GetFiles throws if the download folder is missing; the empty catch then leaves only the
      // bundled tables.
      try
      {
        LoadDownloaded();
      }
      catch
      { 
      }
      // Raised once per Reload, after both sources have been loaded.
      DataReloaded();
    }
    public static Translator Instance
    {
      get
      {
        if (instance == null)
          instance = new Translator();
        return instance;
      }
    }
    public static string DownloadedPath()
    {
      return Application.persistentDataPath + "/Localizations/Localizations/";
    }
    public static Action DataReloaded = delegate{};
    
    private enum TablePriority
    {
      High,
      Low
    }
    
    private void LoadDefaults()
    {
      UnityEngine.Object[] files = Resources.LoadAll("Localizations", typeof(TextAsset));
      foreach (UnityEngine.Object o in files)
      {
        TextAsset textAsset = (TextAsset)o;
        try
        {
          Table table = new Table(textAsset.text);
          AddTable(textAsset.name, table, TablePriority.Low);
        }
        catch (System.Exception e)
        {
          UtilScript.LogError("** Error loading bundled localization: " + e.ToString());
        }
      }
    }
    
    private void LoadDownloaded()
    {
      string[] files = System.IO.Directory.GetFiles(DownloadedPath(), "*.txt");
      foreach (string fileFullPath in files)
      {
        string[] splittedPath = fileFullPath.Split(new char[] {'/', '\\'});
        string fileName = splittedPath[splittedPath.Length-1];
        // For example ".../Localizations/French.txt" gives "French".
        string language = fileName.Replace(".txt", string.Empty);
      
        //Loaded downloaded language as highest priority
        try
        {
          string contents;
          using (FileStream fileStream = new System.IO.FileStream(fileFullPath, FileMode.OpenOrCreate, FileAccess.Read))
          {
            using (StreamReader sr = new StreamReader(fileStream))
            {
              contents = sr.ReadToEnd();
            }
          }
          AddTable(language, new Table(contents), TablePriority.High);
        }
        catch(System.Exception e)
        {
          UtilScript.Log("Error loading downloaded localization: " + e.ToString());
        }
      }
    }

    /**
     * Inserts a table into the languages dictionary.
     */
    private void AddTable(string language, Table table, TablePriority priority)
    {
      List<Table> languageTables;
      if (!languages.TryGetValue(language, out languageTables))
      {
        languageTables = new List<Table>(1);
        languages[language] = languageTables;
      }
      // High inserts at index 0, so a later downloaded table for the same language goes ahead of
      // earlier ones; Low appends behind.
      if (priority == TablePriority.High)
      {
        languageTables.Insert(0, table);
      }
      else
      {
        languageTables.Add(table);
      }
    }
    
    public string GetString(string name)
    {
      string result;
      if (!TryGetString(name, out result))
      {
        // Unlike TryGetString, a name missing from both languages throws here.
        throw new Exception("Translation string not found!!");
      }
      return result;
    }

    /**
     * Try to find some string from a name.
     * First, checks the system language of the device. If nothing is found,
     * fallback on the game's default language.
     */
    public bool TryGetString(string name, out string str)
    {
      // The "G" format gives the enum member's name, e.g. SystemLanguage.French becomes "French",
      // which must match a table's language key.
      string currentLanguage = Application.systemLanguage.ToString("G");
      if (TryGetString(name, currentLanguage, out str))
      {
        return true;
      }
      return TryGetString(name, DEFAULT_LANGUAGE, out str);
    }

    /**
     * Try to find some string from a name in the specificed language.
     */
    public bool TryGetString(string name, string language, out string str)
    {
      str = null;
      List<Table> tables;
      // An unknown language returns false and leaves str null.
      if (!languages.TryGetValue(language, out tables))
      {
        return false;
      }

      foreach (Table table in tables)
      {
        if (table.HasString(name))
        {
          str = table.GetString(name);
          return true;
        }
      }

      return false;
    }
  }
}
