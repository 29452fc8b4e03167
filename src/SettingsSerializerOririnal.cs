/*
 * Declares the abstract save and load methods that serializers override.
 */
namespace SettingsSerializer
{
    public abstract class SettingsSerializerOririnal
    {
        public abstract void saveSettingsToDat();
        public abstract void loadSettingsFromDat();
    }
}
