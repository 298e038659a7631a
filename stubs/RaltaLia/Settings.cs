// Stand-in for the maker's settings framework (RaltaLia.Settings), written from the instrument's
// calls: a setting object's properties reached by name, each with a change event and the bounds of
// its [Validation] attribute.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace RaltaLia.Settings
{
    public delegate void SettingsHandler(object sender, SettingEventArgs args);

    public class SettingEventArgs : EventArgs
    {
        public SettingEventArgs(SettingItem setting)
        {
            Setting = setting;
        }

        public SettingItem Setting { get; private set; }
    }

    /// <summary>Bounds and display format of a setting's property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ValidationAttribute : Attribute
    {
        public ValidationAttribute(Type type, object bottom, object up, string format, bool readOnly)
        {
            Bottom = bottom;
            Up = up;
        }

        public object Bottom { get; private set; }
        public object Up { get; private set; }
    }

    /// <summary>One property of a setting object, read and written by name.</summary>
    public class SettingItem
    {
        private readonly Setting owner;
        private readonly PropertyInfo property;
        private readonly ValidationAttribute validation;

        internal SettingItem(Setting owner, PropertyInfo property)
        {
            this.owner = owner;
            this.property = property;
            validation = (ValidationAttribute)Attribute.GetCustomAttribute(property, typeof(ValidationAttribute));
        }

        /// <summary>Raised after each write, with the setting object as sender.</summary>
        public event SettingsHandler SettingsChanged;

        public string Name
        {
            get { return property.Name; }
        }

        /// <summary>The property's value; a written value is converted to the property's type.</summary>
        public object Value
        {
            get { return property.GetValue(owner, null); }
            set
            {
                Type type = property.PropertyType;
                if (value != null && !type.IsInstanceOfType(value))
                {
                    value = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
                }
                property.SetValue(owner, value, null);
                SettingsChanged?.Invoke(owner, new SettingEventArgs(this));
            }
        }

        public object Bottom
        {
            get { return validation == null ? null : validation.Bottom; }
        }

        public object Up
        {
            get { return validation == null ? null : validation.Up; }
        }
    }

    /// <summary>A group of settings: its public properties, each reached as this[name].</summary>
    public abstract class Setting
    {
        private readonly Dictionary<string, SettingItem> items = new Dictionary<string, SettingItem>();
        private readonly string id = Guid.NewGuid().ToString();

        public SettingItem this[string name]
        {
            get
            {
                SettingItem item;
                if (!items.TryGetValue(name, out item))
                {
                    PropertyInfo property = GetType().GetProperty(name);
                    if (property == null)
                    {
                        throw new ArgumentException("No setting named " + name, "name");
                    }
                    item = new SettingItem(this, property);
                    items[name] = item;
                }
                return item;
            }
        }

        public string Id
        {
            get { return id; }
        }

        /// <summary>Writes one setting to the device; nothing by default.</summary>
        public virtual void WriteSetting(string name)
        {
        }

        public virtual void WriteAllSettings()
        {
        }
    }

    /// <summary>A setting shown as an expandable object in a property grid.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ExpandableSetting : Setting
    {
    }

    public class SettingCollection<T> : List<T> where T : Setting
    {
    }
}
