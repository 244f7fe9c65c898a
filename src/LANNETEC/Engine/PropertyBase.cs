using System;

using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
    /// <summary>
    /// LANNETEC.Engine.PropertyBase - An attribute of a class: the settings every property type
    /// shares, and the members each type gives for its own values, GUI and generated source.
    /// </summary>
    [Serializable]
    public abstract class PropertyBase
    {
        public string Name = "";
        public string MachineName = "";
        public string Description = "";
        public string Category = "";
        public bool ExposeToTemplates = true;
        public bool ExposeToInstances = true;
        /// <summary>
        /// 0 means an unlimited number of values.
        /// </summary>
        public int ValueCount = 1;
        /// <summary>
        /// Machine name of the property of the same class whose values this one takes; "" means none.
        /// </summary>
        public string ValuePropagation = "";

        /// <summary>
        /// The type's own data (default and values) travel in this member through XML serialization.
        /// </summary>
        public string Data
        {
            get
            {
                return Serialize();
            }
            set
            {
                Deserialize(value);
            }
        }

        public abstract string[] Pack();

        public abstract void Unpack(string[] data);

        protected abstract string Serialize();

        protected abstract void Deserialize(string str);

        public abstract string GetDisplayValue(bool shorten);

        public abstract void GUIForSetting(Panel parent);

        public abstract void SaveGUIForSetting();

        public abstract void GUIForValue(Panel parent);

        public abstract void GUIForValueSetPage(int index);

        public abstract string GenerateSourceAttributes();

        public abstract string GenerateSourceDeclaration(bool defaultValue);

        /// <summary>
        /// XML of this property written as the named type, e.g. "LANNETEC.Engine.PropertyBool".
        /// </summary>
        public string ToSerialized(string propType)
        {
            return Serializer.ToString(this, propType);
        }

        public static PropertyBase FromSerialized(string propType, string text)
        {
            return Serializer.FromString(text, propType) as PropertyBase;
        }

        /// <summary>
        /// The definition's property, its settings and default, carrying the values of the second
        /// record, or no values when fresh. Null when the two records hold different types.
        /// </summary>
        public static PropertyBase Blend(PropertyRecord definition, PropertyRecord values, bool fresh)
        {
            if (definition.PropertyType != values.PropertyType)
                return null;

            PropertyBase blended = FromSerialized(definition.PropertyType, definition.PropertySerialized);
            if (fresh)
                blended.Unpack(new string[0]);
            else
                blended.Unpack(FromSerialized(values.PropertyType, values.PropertySerialized).Pack());
            return blended;
        }
    }

    /// <summary>
    /// LANNETEC.Engine.Property - A property whose values are of type T.
    /// </summary>
    [Serializable]
    public abstract class Property<T> : PropertyBase
    {
        public abstract T GetDefault();

        public abstract void Set(T data, int index = 0);

        public abstract T Get(int index = 0);
    }
}
