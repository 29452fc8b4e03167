/*
 * Saves and restores values of a list of objects to a binary file under the user's application
 * data folder. saveSettingsToDat reads each object's Name and its first of Checked, Value or Text
 * by reflection into a Hashtable keyed by name, and Serialize writes that table.
 * loadSettingsFromDat reads the table back through Deserialize and sets each matching object.
 * Every failure is caught and its message kept in lastError instead of being thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;

namespace SettingsSerializer
{
    public class SettingsSerializer : SettingsSerializerOririnal
    {
        public String settingsFile = "";
        public String settingsPath = "";
        /// <summary>
        /// Only set in catch blocks and never reset after a success, so it holds the latest failure
        /// message.
        /// </summary>
        public String lastError = "";
        /// <summary>
        /// Each entry needs a public Name and one of the value properties, or the save, or the rest
        /// of the load, stops.
        /// </summary>
        public List<object> controls = new List<object>();
        // A check box keeps its state, a numeric or date field its value, a text field or combo box its text.
        private static readonly String[] valueProperties = { "Checked", "Value", "Text" };

        public SettingsSerializer(String applicationName)
        {
            try
            {
                // With applicationName "Notes" the file is Notes.dat in a Notes folder; if this
                // throws, settingsFile stays empty.
                String applicationPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), applicationName);
                String settingsData = applicationName + ".dat";

                if (!Directory.Exists(applicationPath))
                    Directory.CreateDirectory(applicationPath);

                this.settingsPath = applicationPath;
                this.settingsFile = Path.Combine(applicationPath, settingsData);
            }
            catch (Exception ex) 
            { 
                this.lastError = ex.Message; 
            }
            
        }

        public override void saveSettingsToDat()
        {
            try
            {
                Hashtable settings = new Hashtable();
                foreach (object control in this.controls)
                    settings[ControlProperty(control, "Name").GetValue(control)] = ControlProperty(control, valueProperties).GetValue(control);
                this.Serialize(settings);
            }
            catch (Exception ex)
            {
                this.lastError = ex.Message;
            }
        }

        public override void loadSettingsFromDat()
        {
            try
            {
                // Null means the file could not be opened or read; lastError already says why, and
                // the objects keep their values.
                Hashtable settings = this.Deserialize();
                if (settings == null)
                    return;
                foreach (object control in this.controls)
                {
                    object name = ControlProperty(control, "Name").GetValue(control);
                    // Names absent from the file leave the object untouched; a stored value of the
                    // wrong type makes SetValue throw, skipping the remaining objects.
                    if (settings.ContainsKey(name))
                        ControlProperty(control, valueProperties).SetValue(control, settings[name]);
                }
            }
            catch (Exception ex)
            {
                this.lastError = ex.Message;
            }
        }

        // The first of the named properties that the control's type has.
        private static PropertyInfo ControlProperty(object control, params String[] names)
        {
            // Order decides: a check box with both Checked and Text gets Checked.
            foreach (String name in names)
            {
                PropertyInfo property = control.GetType().GetProperty(name);
                if (property != null)
                    return property;
            }
            throw new MissingMemberException(control.GetType().Name, String.Join("/", names));
        }

        public void Serialize(Hashtable settings)
        {
            try
            {
                // Written beside the file and moved over it, so a failed write keeps the previous settings.
                String tempFile = this.settingsFile + ".tmp";
                using FileStream fileStream = new FileStream(tempFile, FileMode.Create);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fileStream, settings);
                // The using declaration would close the stream only after the move, so it is
                // closed here to release the temporary file.
                fileStream.Close();
                File.Move(tempFile, this.settingsFile, true);
            }
            catch (Exception ex)
            {
                this.lastError = ex.Message;
            }

        }

        public Hashtable Deserialize()
        {
            try
            {
                using FileStream fileStream = new FileStream(this.settingsFile, FileMode.Open);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new HashtableBinder();
                Hashtable deserializedHash = (Hashtable)binaryFormatter.Deserialize(fileStream);
                fileStream.Close();
                return deserializedHash;
            }
            catch (Exception ex)
            {
                this.lastError = ex.Message;
                return null;
            }
        }
    }

    internal sealed class HashtableBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only the full type name is compared; assemblyName is ignored.
            if (typeName == typeof(Hashtable).FullName)
                return typeof(Hashtable);
            throw new SerializationException("Unexpected type in settings file: " + typeName);
        }
    }
}
