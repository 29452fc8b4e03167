using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace SettingsSerializer.Tests
{
    public class SettingsSerializerTests : IDisposable
    {
        private readonly SettingsSerializer store = new SettingsSerializer("SettingsSerializerTests" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(store.settingsPath, true);
        }

        [Fact]
        public void ConstructorCreatesTheFolderAndNamesTheFile()
        {
            Assert.True(Directory.Exists(store.settingsPath));
            String name = Path.GetFileName(store.settingsPath);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name), store.settingsPath);
            Assert.Equal(Path.Combine(store.settingsPath, name + ".dat"), store.settingsFile);
        }

        [Fact]
        public void ConstructorFailureLeavesThePathsEmpty()
        {
            SettingsSerializer failed = new SettingsSerializer("bad\0name");
            Assert.Equal("", failed.settingsPath);
            Assert.Equal("", failed.settingsFile);
            Assert.NotEqual("", failed.lastError);
        }

        [Fact]
        public void SerializedTableIsDeserializedBack()
        {
            store.Serialize(new Hashtable { { "theme", "dark" }, { "size", 12 } });
            Hashtable loaded = new SettingsSerializer(Path.GetFileName(store.settingsPath)).Deserialize();
            Assert.Equal("dark", loaded["theme"]);
            Assert.Equal(12, loaded["size"]);
            Assert.Equal("", store.lastError);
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
                new BinaryFormatter().Serialize(stream, new ArrayList { "x" });
#pragma warning restore SYSLIB0011
            Assert.Null(store.Deserialize());
            Assert.StartsWith("Unexpected type in settings file: System.Collections.ArrayList", store.lastError);
        }
    }
}
