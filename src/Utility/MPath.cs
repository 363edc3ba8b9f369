using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading;

namespace WpfWebUpdaterMVVM.Utility
{
  public class MPath
  {
    public static string PathCombine(string i_Path1, string i_Path2)
    {
      return PathCombine(i_Path1, i_Path2, false);
    }

    public static string PathCombine(string i_Path1, string i_Path2, bool i_Unix)
    {
      if (string.IsNullOrEmpty(i_Path1))
        return i_Path2;

      if (string.IsNullOrEmpty(i_Path2))
        return i_Path1;

      string left;
      string right;
      string sep;

      if (i_Unix)
      {
        left = PathPcToUnix(i_Path1);
        right = PathPcToUnix(i_Path2);
        sep = "/";
      }
      else
      {
        left = PathUnixToPc(i_Path1);
        right = PathUnixToPc(i_Path2);
        sep = "\\";
      }

      left = left.TrimEnd("/\\\\".ToCharArray());
      right = right.TrimStart("/\\\\".ToCharArray());

      return string.Format("{0}{2}{1}", left, right, sep);
    }

    public static string PathPcToUnix(string i_Path)
    {
      return i_Path.Replace("\\", "/");
    }

    public static string PathUnixToPc(string i_Path)
    {
      return i_Path.Replace("/", "\\");
    }

    public static void AddDirectorySecurity(string i_FileName, string i_Account, FileSystemRights i_Rights, AccessControlType i_ControlType)
    {
      // Create a new DirectoryInfo object.
      DirectoryInfo dInfo = new DirectoryInfo(i_FileName);

      // Get a DirectorySecurity object that represents the 
      // current security settings.
      DirectorySecurity dSecurity = dInfo.GetAccessControl();

      // Add the FileSystemAccessRule to the security settings. 
      dSecurity.AddAccessRule(new FileSystemAccessRule(i_Account, i_Rights, i_ControlType));

      // Set the new access settings.
      dInfo.SetAccessControl(dSecurity);
    }


    public static void RemoveDirectorySecurity(string i_FileName, string i_Account, FileSystemRights i_Rights, AccessControlType i_ControlType)
    {
      // Create a new DirectoryInfo object.
      DirectoryInfo dInfo = new DirectoryInfo(i_FileName);

      // Get a DirectorySecurity object that represents the 
      // current security settings.
      DirectorySecurity dSecurity = dInfo.GetAccessControl();

      // Remove the FileSystemAccessRule from the security settings. 
      dSecurity.RemoveAccessRule(new FileSystemAccessRule(i_Account, i_Rights, i_ControlType));

      // Set the new access settings.
      dInfo.SetAccessControl(dSecurity);
    }

    public static bool SetAttributesRecursive(string i_DirectoryFullName, string i_FilePattern, FileAttributes i_Attributes)
    {

      bool fail = false;

      DirectoryInfo dirInfo = new DirectoryInfo(i_DirectoryFullName);
      if (dirInfo.Exists)
      {
        try
        {
          FileInfo[] fileInfos = dirInfo.GetFiles(i_FilePattern);

          foreach (FileInfo fileInfo in fileInfos)
          {
            File.SetAttributes(fileInfo.FullName, i_Attributes);
          }

          DirectoryInfo[] dirInfos = dirInfo.GetDirectories();

          foreach (DirectoryInfo directoryInfo in dirInfos)
          {
            File.SetAttributes(directoryInfo.FullName, i_Attributes);
            if (SetAttributesRecursive(directoryInfo.FullName, i_FilePattern, i_Attributes) == false)
            {
              fail = true;
            }
          }
        }
        catch
        {
          fail = true;
        }
      }

      return !fail;
    }

    public static void CreateDirRecursive(string i_Directory, string i_PathSeperator)
    {
      if (!Directory.Exists(i_Directory))
      {
        Directory.CreateDirectory(i_Directory);
      }
    }

    // Windows Filenames
    // http://msdn.microsoft.com/en-us/library/gg258117.aspx

    // name could be server\share
    // http://stackoverflow.com/questions/223067/c-regex-for-filename-and-path

    public static string FileStripArguments(string i_Filename)
    {
      string FilenameChars = @"([a-zA-Z]:\\)?([^ <>|""])+";  //windows filenames without spaces in them
      string ComputerChars = @"([a-zA-Z]:\\)?([^<>|""])+"; //filenames and computer names with spaces in them

      string validPath1 = FilenameChars + @"\.\w\w\w"; // a space in the name or extension fails
      string validPath2 = ComputerChars + @"\.\w\w\w"; // a space in the extension fails

      string pattern1 = "\"" + ComputerChars + "\"";
      string pattern2 = "\"" + validPath2 + "\"";

      string pattern3 = "^" + "((" + FilenameChars + ")|-(" + pattern1 + "))";
      string pattern4 = "^" + "((" + validPath1 + ")|-(" + pattern2 + "))";

      string pattern5 = "^" + validPath2;


      //must know if we match on a space or a is string end because we might be stripping off args from the middle of the string. (it gets recursive then)

      string[] patterns ={    pattern4 + @"\s",
                              pattern4 + @"$",
                              pattern5 + @"\s",
                              pattern5 + @"$",
                              pattern3 + @"\s",
                              pattern3 + @"$",
                          };

      for (int i = 0; i < patterns.Length; i++)
      {
        Match match = Regex.Match(i_Filename, patterns[i], RegexOptions.IgnoreCase);

        if (match.Success)
        {
          return match.Value.Trim();
        }
      }

      return i_Filename;
    }

    public static string[] SplitArguments(string i_Arguments)
    {
      List<string> strings = new List<string>();

      string arg = "";
      bool inquote = false;
      for (int i = 0; i < i_Arguments.Length; i++)
      {
        string c = i_Arguments.Substring(i, 1);
        if (string.Compare(c, "\"", true) == 0)
        {
          inquote = !inquote;
        }
        else
        {
          if (!inquote)
          {
            if (string.Compare(c, " ", true) == 0)
            {
              if (arg.Length != 0)
              {
                strings.Add(arg);
                arg = "";
              }
              continue;
            }
          }
          arg += c;
        }
      }

      if (arg.Length != 0)
      {
        strings.Add(arg);
      }

      string[] SplitArgs = new string[strings.Count];

      for (int i = 0; i < strings.Count; i++)
      {
        SplitArgs[i] = strings[i];
      }

      return SplitArgs;
    }
  }
}
