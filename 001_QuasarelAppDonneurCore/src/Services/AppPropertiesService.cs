/*
 * Stores values in the Xamarin.Forms application property store by serializing them to JSON
 * strings with Newtonsoft.Json, and deserializes them on read. A read of an absent key returns
 * default. Failures in serialization, deserialization or store access are rethrown, wrapped in an
 * exception whose message names the key. Application.Current is looked up on every access, so it
 * must be set before any call.
 */
using System;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services
{
    public class AppPropertiesService : IAppPropertiesService
    {
        private Application CurrentApp => Application.Current;

        public T GetValue<T>(string Key)
        {
            if (CurrentApp.Properties.ContainsKey(Key))
            {
                try
                {
                    // The cast expects the string written by SetValue; a value of another type
                    // stored under this key ends in the wrapped exception.
                    var serializedValue = (string)CurrentApp.Properties[Key];
                    // For example, a value saved as 3 is stored as "3" and read back as 3 with
                    // GetValue<int>.
                    var _value = JsonConvert.DeserializeObject<T>(serializedValue);
                    return _value;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Erreur lors de la récupération de la propriété d'application '{Key}'.", ex);
                }
            }
            else
            {
                return default(T);
            }
        }

        public void Save()
        {
            CurrentApp.SavePropertiesAsync();
        }

        public void SetValue(string key, object value, bool save = true)
        {
            string serializedValue = string.Empty;

            try
            {
                // Serialization happens before the store is touched, so a value that cannot be
                // serialized leaves the existing entry unchanged.
                serializedValue = JsonConvert.SerializeObject(value);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erreur lors de la sérialisation json de l'objet ayant la clé '{key}'.", ex);
            }

            if (CurrentApp.Properties.ContainsKey(key))
            {
                try
                {
                    CurrentApp.Properties[key] = serializedValue;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Erreur lors de la modification de la propriété d'application '{key}'.", ex);
                }
            }
            else
            {
                try
                {
                    CurrentApp.Properties.Add(new System.Collections.Generic.KeyValuePair<string, object>(key,
                        serializedValue));
                }
                catch (Exception ex)
                {
                    throw new Exception($"Erreur lors de la création de la propriété d'application '{key}'.", ex);
                }
            }

            // Passing save as false lets several updates be batched, with one call to Save
            // afterwards.
            if (save)
                Save();
        }
    }
}
