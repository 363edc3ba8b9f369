/*
 * Checks helpers from WpfWebUpdaterMVVM.Utility and MPath. These are the XML value readers and
 * their fallbacks for missing or unparsable values, text-to-object and version parsing, path
 * joining and separator conversion, argument splitting, and recursive directory creation and
 * attribute setting.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using WpfWebUpdaterMVVM.Model;
using WpfWebUpdaterMVVM.Utility;
using Xunit;

namespace WebUpdaterExtensions.Tests
{
  public class UtilityTests
  {
    [Fact]
    public void XmlReaders_ReadValuesAndFallBackToDefaults()
    {
      XElement element = XElement.Parse("<E Text=\" [a] \" Int=\"12\" Double=\"abc\" Bool=\"true\"><Int>x</Int><Bool></Bool></E>");
      // The trim set holds space and brackets, so " [a] " becomes "a".
      Assert.Equal("a", element.Attribute("Text").TrimmedValueOrDefault(" []".ToCharArray()));
      // A missing element or attribute is null; the reader returns an empty string instead of
      // throwing.
      Assert.Equal("", element.Element("Missing").ValueOrDefault());
      Assert.Equal("", element.Attribute("Missing").ValueOrDefault());
      Assert.Equal("then", "".IfNullOrEmpty("then"));
      // ValueInt tells cases apart: a parsed value gives 12, a missing attribute gives -1, and a
      // present but unparsable "x" gives null.
      Assert.Equal(12, element.Attribute("Int").ValueInt());
      Assert.Equal(-1, element.Attribute("Missing").ValueInt());
      Assert.Null(element.Element("Int").ValueInt());
      // "abc" is not a number, so the given default 2.5 comes back.
      Assert.Equal(2.5, element.Attribute("Double").ValueDoublelOrDefault(2.5));
      Assert.True(element.Attribute("Bool").ValueBoolOrDefault(false));
      // An empty element yields the default passed in.
      Assert.True(element.Element("Bool").ValueBoolOrDefault(true));
      // Whitespace-only text deserializes to null.
      Assert.Null(" ".ToObject<DownloadInfo>());

      CultureInfo culture = CultureInfo.CurrentCulture;
      // de-DE uses a comma as decimal separator; "1.5" must still read as 1.5. The finally
      // restores the culture so other tests are not affected.
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        Assert.Equal(1.5, XElement.Parse("<E Double=\"1.5\"/>").Attribute("Double").ValueDoublelOrDefault(null));
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
      }
    }

    [Fact]
    public void VersionReaders_ParseTextAndDefaultWhenEmpty()
    {
      DownloadInfo info = "<DownloadInfo><RemoteLocation>a.exe</RemoteLocation><RemoteDate>2026-12-01</RemoteDate><RemoteVersion>1.0.300.0</RemoteVersion></DownloadInfo>".ToObject<DownloadInfo>();
      // RemoteLocation maps to RemoteFilename, RemoteVersion to Version and RemoteDate to
      // DateTime.
      Assert.Equal("a.exe", info.RemoteFilename);
      Assert.Equal(new Version(1, 0, 300, 0), info.Version);
      Assert.Equal(new DateTime(2026, 12, 1), info.DateTime);
      Assert.Equal(new Version(2, 13, 5, 0), "2.13.5.0".ToVersion());
      // An empty DownloadInfo gives an empty Version and the default DateTime instead of throwing.
      Assert.Equal(new Version(), new DownloadInfo().Version);
      Assert.Equal(new DateTime(), new DownloadInfo().DateTime);
    }

    [Fact]
    public void PathHelpers_JoinAndConvertSeparators()
    {
      Assert.Equal("a/b", MPath.PathPcToUnix(@"a\b"));
      Assert.Equal(@"a\b", MPath.PathUnixToPc("a/b"));
      // The first part's trailing backslash is not doubled, and forward slashes in the second part
      // become backslashes.
      Assert.Equal(@"C:\a\b\c", MPath.PathCombine(@"C:\a\", "b/c"));
      Assert.Equal(@"\\server\share\f", MPath.PathCombine(@"\\server\share", "f"));
      // The true argument produces forward slashes throughout, converting the backslash in "y\z".
      Assert.Equal("/tmp/x/y/z", MPath.PathCombine("/tmp/x", @"y\z", true));
      // An empty first part returns the second unchanged.
      Assert.Equal("b", MPath.PathCombine("", "b"));
    }

    [Fact]
    public void ArgumentHelpers_SplitQuotedArgumentsAndStripThemFromAFilename()
    {
      // Runs of spaces separate arguments, while quotes group "b c" and are removed.
      Assert.Equal(new[] { "-a", "b c", "d" }, MPath.SplitArguments("-a  \"b c\" d"));
      Assert.Equal(@"C:\app\setup.exe", MPath.FileStripArguments(@"C:\app\setup.exe /silent"));
      // A path containing a space but no arguments stays whole.
      Assert.Equal(@"C:\Program Files\app.exe", MPath.FileStripArguments(@"C:\Program Files\app.exe"));
    }

    [Fact]
    public void DirectoryHelpers_CreateAndSetAttributesRecursively()
    {
      string root = Path.Combine(Path.GetTempPath(), "mpath-" + Guid.NewGuid().ToString("N"));
      MPath.CreateDirRecursive(Path.Combine(root, "a", "b"), "\\");
      File.WriteAllText(Path.Combine(root, "a", "b", "f.txt"), "x");
      Assert.True(MPath.SetAttributesRecursive(root, "*.*", FileAttributes.ReadOnly));
      Assert.True(File.GetAttributes(Path.Combine(root, "a", "b", "f.txt")).HasFlag(FileAttributes.ReadOnly));
      // Clearing ReadOnly with Normal also lets Directory.Delete remove the file afterwards.
      Assert.True(MPath.SetAttributesRecursive(root, "*.*", FileAttributes.Normal));
      Assert.False(File.GetAttributes(Path.Combine(root, "a", "b", "f.txt")).HasFlag(FileAttributes.ReadOnly));
      Directory.Delete(root, true);
    }
  }
}
