/*
 * Maps enum members to and from their Description attribute text through reflection.
 */
using System.ComponentModel;
using System.Reflection;

namespace CYRODEX.Shared.Enum
{
    public static class EnumHelper
    {
        public static string GetDescription(this System.Enum value)
        {
            var memberInfo = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            var attribute = memberInfo == null ? null : memberInfo.GetCustomAttribute(typeof(DescriptionAttribute)) as DescriptionAttribute;
            if (attribute != null)
            {
                return attribute.Description;
            }
            return value.ToString();
        }

        public static T GetEnumValueFromDescription<T>(string description)
     where T : System.Enum
        {
            // Enum members are the type's public static fields; the first whose Description equals
            // the text exactly wins, and members lacking one never match, even by name.
            foreach (var field in typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute && attribute.Description == description)
                {
                    return (T)field.GetValue(null);
                }
            }

            throw new ArgumentException("Enum value with the given description not found.", nameof(description));
        }
    }
}
