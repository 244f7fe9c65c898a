/*
 * Converts objects to and from XML strings with XmlSerializer, either through a compile-time type
 * parameter or through a type name resolved at run time. Every read goes through SafeReader, so
 * deserializing skips DTDs and resolves no external resources. EncapsulateStrings and
 * DecapsulateString pack a string array into one XML string and back, giving a round trip for
 * lists of values.
 */
using UnityEngine;

using System.IO;
using System.Xml;
using System.Xml.Serialization;

using System;

using UnityEditor;

namespace LANNETEC.Engine {
    public static class Serializer {
        /// <summary>
        /// Wraps the text in an XmlReader that skips DTDs instead of processing them, and whose
        /// null resolver fetches no external entities or schemas.
        /// </summary>
        private static XmlReader SafeReader(TextReader textReader) {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            return XmlReader.Create(textReader, settings);
        }

        public static T FromString<T>(this string toDeserialize) {

            var xmlSerializer = new XmlSerializer(typeof(T));

            StringReader stringReader = new StringReader(toDeserialize);
            return (T)xmlSerializer.Deserialize(SafeReader(stringReader));
        }
        
        public static string ToString<T>(this T toSerialize) {
            var xmlSerializer = new XmlSerializer(typeof(T));
            var stringWriter = new StringWriter();
            xmlSerializer.Serialize(stringWriter, toSerialize);
            return stringWriter.ToString();
        }

        /// <summary>
        /// Type.GetType finds only names in the calling assembly or mscorlib unless the name is
        /// assembly-qualified. An unresolved name logs an error and returns null instead of
        /// throwing.
        /// </summary>
        public static object FromString(this string toDeserialize, string type) {
            Type t = Type.GetType(type);
            if (t == null) {
                Debug.LogError("Not a valid type: " + type + "; Could not perform Serializer.FromString().");
                return null;
            }
            var xmlSerializer = new XmlSerializer(t);

            StringReader stringReader = new StringReader(toDeserialize);
            return xmlSerializer.Deserialize(SafeReader(stringReader));
        }

        public static string ToString(object toSerialize, string type) {
            Type t = Type.GetType(type);
            if (t == null) {
                Debug.LogError("Not a valid type: " + type + "; Could not perform Serializer.ToString().");
                return null;
            }
            var xmlSerializer = new XmlSerializer(t);
            var stringWriter = new StringWriter();
            xmlSerializer.Serialize(stringWriter, toSerialize);
            return stringWriter.ToString();
        }

        public static string EncapsulateStrings(params string[] values) {
            // With one argument this binds to the generic ToString<string[]>, so the whole array
            // is written as a single XML document.
            return ToString(values);
        }

        public static string[] DecapsulateString(string values) {
            return FromString<string[]>(values);
        }
    }
}
