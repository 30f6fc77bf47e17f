/*
 * Checks IniFile reading and writing against a real file in a fresh temporary folder. xUnit builds
 * a new instance of the class for each test, so the constructor and Dispose give every test its
 * own empty folder and remove it afterwards. The tests cover reads across two sections, replacing
 * one value in place, and reads of a missing key, section or file.
 */
using System;
using System.IO;
using PelveNex;
using Xunit;

namespace PelveNex.Tests
{
    /// <summary>
    /// Tests of reading and writing ini values, each in its own temp folder.
    /// </summary>
    public class IniFileTests : IDisposable
    {
        private readonly string _folder;
        private readonly IniFile _ini;

        public IniFileTests()
        {
            // A GUID without hyphens makes the folder name unique, so tests running in parallel
            // never share a file.
            _folder = Path.Combine(Path.GetTempPath(), "PelveNexIniTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // As the program does: constructed with the bare name, then given the full path.
            _ini = new IniFile("PelveNexSettings.ini");
            // The path field is set after construction, so every later read and write goes to the
            // temporary folder.
            _ini.path = Path.Combine(_folder, "PelveNexSettings.ini");
        }

        public void Dispose()
        {
            // The recursive delete also removes the ini file written inside the folder.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ValuesInTwoSections_AreReadBack()
        {
            _ini.IniWriteValue("timings", "AutorefreshDebugData", "True");
            _ini.IniWriteValue("thresholds", "VoltageWarn", "14.8");
            _ini.IniWriteValue("timings", "AutorefreshNavCtrlData", "False");

            Assert.Equal("True", _ini.IniReadValue("timings", "AutorefreshDebugData"));
            Assert.Equal("False", _ini.IniReadValue("timings", "AutorefreshNavCtrlData"));
            Assert.Equal("14.8", _ini.IniReadValue("thresholds", "VoltageWarn"));
        }

        [Fact]
        public void ReplacedValue_KeepsOtherLines()
        {
            _ini.IniWriteValue("timings", "A", "1");
            _ini.IniWriteValue("timings", "B", "2");
            _ini.IniWriteValue("other", "C", "3");

            _ini.IniWriteValue("timings", "A", "9");

            // Replacing A must keep the line order, both section headers and the other keys
            // exactly as first written.
            Assert.Equal(new[] { "[timings]", "A=9", "B=2", "[other]", "C=3" }, File.ReadAllLines(_ini.path));
        }

        [Fact]
        public void MissingKeyAndMissingSection_ReadEmpty()
        {
            _ini.IniWriteValue("timings", "A", "1");

            // A missing key or a missing section both read as an empty string rather than null.
            Assert.Equal("", _ini.IniReadValue("timings", "B"));
            Assert.Equal("", _ini.IniReadValue("other", "A"));
        }

        [Fact]
        public void MissingFile_ReadsEmpty()
        {
            // No value was written, so the file does not exist yet and the read still gives an
            // empty string.
            Assert.Equal("", _ini.IniReadValue("timings", "A"));
        }
    }
}
