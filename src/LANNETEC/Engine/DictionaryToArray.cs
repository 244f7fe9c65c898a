using System;
using System.Collections.Generic;
using System.Linq;

namespace LANNETEC.Engine
{
    /// <summary>
    /// LANNETEC.Engine.DictionaryToArray
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static class DictionaryToArray<T>
    {
        // Full means keys are 0-1[2-3]-4-5-...

        /// <summary>
        /// LANNETEC.Engine.DictionaryToArray.ConvertFull(dictionary, default) - Converts a full dictionary to an array. Automatically fills empty spots using the given default value.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T[] ConvertFull(Dictionary<int, T> dictionary, T defaultValue)
        {
            // Max throws on an empty dictionary, so callers must pass at least one key; negative
            // keys cause an out-of-range index below.
            int maxKey = dictionary.Keys.Max();
            // The array length is the largest key plus one; for keys {0, 3, 9} it has 10 slots and
            // the missing 7 keep defaultValue.
            var enumerableArray = Enumerable.Repeat(defaultValue, maxKey + 1).ToArray(); // e.g. 10 repeats
            foreach (int key in dictionary.Keys)
            {
                enumerableArray[key] = dictionary[key];
            }

            return enumerableArray;
        }

        /// <summary>
        /// LANNETEC.Engine.DictionaryToArray.Pack(dictionary) - Converts a dictionary to a consecutive array. E.g. { 0: "V0", 5: "V5", 99: "V99" } becomes { "0", "V0", "5", "V5", "99", "V99" }.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public static string[] Pack(Dictionary<int, T> dictionary)
        {
            // Each entry takes two slots; 3 entries give a 6-element array.
            int arrayLength = dictionary.Keys.Count * 2; // data for keys and data for values.
            string[] output = new string[arrayLength];
            int arrayOutputIndex = 0;
            foreach (int key in dictionary.Keys)
            {
                output[arrayOutputIndex] = key.ToString(); // First gets the key
                // Values are stored through ToString, so unpacking needs a converter that parses
                // that text back.
                output[arrayOutputIndex + 1] = dictionary[key].ToString(); // Then gets the value of the key
                arrayOutputIndex += 2; // Then jump twice
                // Results in Key,Value,Key,Value,...
            }
            return output;
        }

        /// <summary>
        /// LANNETEC.Engine.DictionaryToArray.Unpack(data, converter)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public static Dictionary<int, T> Unpack(string[] data, Func<string, T> converter)
        {
            // Integer division ignores a trailing unpaired element; 5 elements give 2 pairs.
            int length = data.Length / 2;
            Dictionary<int, T> output = new Dictionary<int, T>();
            for (int i = 0; i < length; i++)
            {
                // A repeated key keeps the last value instead of throwing.
                output[Convert.ToInt32(data[i * 2])] = converter(data[i * 2 + 1]);
            }
            return output;
        }

        public static class BasicSerializer
        {
            public static string Serialize(Dictionary<int, T> dictionary)
            {
                string output = "";

                // A null dictionary serializes to an empty string, which Deserialize reads back as
                // an empty dictionary.
                if (dictionary != null)
                {
                    string[] inserializer = new string[dictionary.Keys.Count * 2];
                    int inserializerIndex = 0;
                    foreach (KeyValuePair<int, T> kv in dictionary)
                    {
                        inserializer[inserializerIndex] = kv.Key.ToString();
                        inserializer[inserializerIndex + 1] = kv.Value.ToString();
                        inserializerIndex += 2;
                    }
                    // Pairs are flattened as key, value, key, value before encapsulation, the
                    // order Deserialize reads back.
                    output = Serializer.EncapsulateStrings(inserializer);
                }


                return output;
            }

            public static Dictionary<int, T> Deserialize(string data, Func<string, T> converter)
            {
                Dictionary<int, T> dict = new Dictionary<int, T>();

                if (data != "")
                {
                    string[] deserializer = Serializer.DecapsulateString(data);

                    if (deserializer != null)
                    {

                        // Pairs are read two at a time; an odd-length array makes the read of i +
                        // 1 throw on its last step.
                        for (int i = 0; i < deserializer.Length; i += 2)
                        {
                            int key = Convert.ToInt32(deserializer[i]);
                            T value = converter(deserializer[i + 1]);
                            dict[key] = value;
                        }
                    }
                }

                return dict;
            }
        }
    }
}
