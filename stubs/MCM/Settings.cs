// Stand-in for the MCM settings library's API, which no registry serves: the settings base
// classes, the dropdown and the attributes that describe a setting to the menu.
using System;
using System.Collections.Generic;

namespace MCM.Abstractions.Base.Global
{
    /// <summary>Settings shared by every save. Instance is the one object of T, created on its first read.</summary>
    public abstract class GlobalSettings<T> where T : GlobalSettings<T>, new()
    {
        private static T _instance;

        public static T Instance => _instance ??= new T();

        public abstract string Id { get; }

        public abstract string DisplayName { get; }

        public virtual string FolderName => "";

        public virtual string FormatType => "json";
    }

    /// <summary>Global settings whose menu entries come from the attributes on their properties.</summary>
    public abstract class AttributeGlobalSettings<T> : GlobalSettings<T> where T : GlobalSettings<T>, new()
    {
    }
}

namespace MCM.Common
{
    /// <summary>A list of choices with one selected.</summary>
    public class Dropdown<T> : List<T>
    {
        public Dropdown(IEnumerable<T> values, int selectedIndex) : base(values)
        {
            SelectedIndex = selectedIndex;
        }

        public int SelectedIndex { get; set; }

        /// <summary>Setting a value that is not in the list leaves the selection as it was.</summary>
        public T SelectedValue
        {
            get => SelectedIndex >= 0 && SelectedIndex < Count ? this[SelectedIndex] : default;
            set
            {
                int index = IndexOf(value);
                if (index >= 0)
                {
                    SelectedIndex = index;
                }
            }
        }
    }
}

namespace MCM.Abstractions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyGroupAttribute : Attribute
    {
        public SettingPropertyGroupAttribute(string groupName) { }
    }
}

namespace MCM.Abstractions.Attributes.v2
{
    /// <summary>The options every setting's attribute takes; the stand-in menu reads none of them.</summary>
    public abstract class BaseSettingPropertyAttribute : Attribute
    {
        public string HintText { get; set; } = "";

        public bool RequireRestart { get; set; } = true;

        public int Order { get; set; } = -1;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyTextAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyTextAttribute(string displayName) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyDropdownAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyDropdownAttribute(string displayName) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyFloatingIntegerAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyFloatingIntegerAttribute(string displayName, float minValue, float maxValue, string valueFormat) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyButtonAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyButtonAttribute(string displayName) { }

        public string Content { get; set; } = "";
    }
}
