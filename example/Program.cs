/*
 * Writes key=value arguments to the store named by args[0], reads them back and prints them, or
 * prints lastError and returns 1.
 */
using System;
using System.Collections;

var store = new SettingsSerializer.SettingsSerializer(args[0]);
var settings = new Hashtable();
for (int i = 1; i < args.Length; i++)
{
    // Limit 2 keeps later '=' in the value: a=b=c gives key a, value b=c.
    String[] pair = args[i].Split('=', 2);
    settings[pair[0]] = pair[1];
}
if (store.lastError == "")
    store.Serialize(settings);
Hashtable loaded = store.lastError == "" ? store.Deserialize() : null;
if (loaded == null)
{
    Console.WriteLine(store.lastError);
    return 1;
}
foreach (DictionaryEntry entry in loaded)
    Console.WriteLine(entry.Key + "=" + entry.Value);
return 0;
