/*
 * xUnit tests for SettingsSerializer, each run on its own uniquely named folder that Dispose
 * deletes. They check folder and .dat naming, empty paths plus an error after a failed
 * constructor, a Hashtable round trip, null with lastError for missing or wrongly typed files, and
 * control values surviving a save and reload.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace SettingsSerializer.Tests
{
    public class SettingsSerializerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so the 32-hex-digit Guid gives each test its own
        /// folder.
        /// </summary>
        private readonly SettingsSerializer store = new SettingsSerializer("SettingsTest" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(store.settingsPath, true);
        }

        [Fact]
        public void ConstructorCreatesTheFolderAndNamesTheFile()
        {
            Assert.True(Directory.Exists(store.settingsPath));
            Assert.Equal(Path.Combine(store.settingsPath, Path.GetFileName(store.settingsPath) + ".dat"), store.settingsFile);
        }

        [Fact]
        public void ConstructorFailureLeavesThePathsEmpty()
        {
            // A null character is not allowed in a path, so construction is expected to record an
            // error rather than throw.
            SettingsSerializer failed = new SettingsSerializer("bad\0name");
            // Concatenating both paths checks that each is empty in one assertion.
            Assert.Equal("", failed.settingsPath + failed.settingsFile);
            Assert.NotEqual("", failed.lastError);
        }

        [Fact]
        public void SerializedTableIsDeserializedBack()
        {
            store.Serialize(new Hashtable { { "theme", "dark" }, { "size", 12 } });
            Hashtable loaded = store.Deserialize();
            Assert.Equal("dark", loaded["theme"]);
            Assert.Equal(12, loaded["size"]);
        }

        [Fact]
        public void MissingFileGivesNullAndLastError()
        {
            Assert.Null(store.Deserialize());
            Assert.NotEqual("", store.lastError);
        }

        [Fact]
        public void FileOfAnotherTypeIsRejected()
        {
            using (FileStream stream = new FileStream(store.settingsFile, FileMode.Create))
#pragma warning disable SYSLIB0011
                new BinaryFormatter().Serialize(stream, new ArrayList());
#pragma warning restore SYSLIB0011
            // An ArrayList deserializes fine but is not a Hashtable, so it must be rejected by
            // type.
            Assert.Null(store.Deserialize());
            Assert.StartsWith("Unexpected type in settings file: System.Collections.ArrayList", store.lastError);
        }

        public class TextBox { public String Name { get; set; } public String Text { get; set; } }
        public class CheckBox { public String Name { get; set; } public bool Checked { get; set; } }

        [Fact]
        public void ControlsAreSavedAndLoadedBack()
        {
            TextBox text = new TextBox { Name = "user", Text = "ann" };
            CheckBox check = new CheckBox { Name = "remember", Checked = true };
            store.controls.AddRange(new object[] { text, check });
            // No file exists yet, so loading sets lastError and leaves the text as it was.
            store.loadSettingsFromDat();
            Assert.Equal("ann", text.Text);
            Assert.NotEqual("", store.lastError);
            store.saveSettingsToDat();
            text.Text = "bob";
            check.Checked = false;
            // A second instance on the same folder name reads the file saved above, undoing the
            // later edits.
            SettingsSerializer reopened = new SettingsSerializer(Path.GetFileName(store.settingsPath));
            reopened.controls.AddRange(new object[] { text, check });
            reopened.loadSettingsFromDat();
            Assert.Equal("ann", text.Text);
            Assert.True(check.Checked);
        }
    }
}
