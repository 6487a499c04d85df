using System;
using System.Collections.Generic;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// 枚举成员的中文描述
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescAttribute : Attribute
    {
        private string desc;

        public EnumDescAttribute(string desc)
        {
            this.desc = desc;
        }

        public string Desc
        {
            get { return desc; }
        }
    }

    /// <summary>
    /// 枚举成员的描述
    /// </summary>
    public class EnumDescInfo<T>
    {
        private string desc;

        public string Desc
        {
            get { return desc; }
        }

        /// <summary>
        /// The members whose flags are all set in value, in declaration order. A zero value gives
        /// the member declared as zero, if there is one.
        /// </summary>
        public static IList<EnumDescInfo<T>> GetFlagsEnumInfo(T value)
        {
            IList<EnumDescInfo<T>> list = new List<EnumDescInfo<T>>();
            long bits = Convert.ToInt64(value);
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                long flag = Convert.ToInt64(field.GetValue(null));
                if (flag == 0 ? bits != 0 : (bits & flag) != flag)
                {
                    continue;
                }
                EnumDescInfo<T> info = new EnumDescInfo<T>();
                EnumDescAttribute attr = (EnumDescAttribute)Attribute.GetCustomAttribute(field, typeof(EnumDescAttribute));
                info.desc = attr == null ? field.Name : attr.Desc;
                list.Add(info);
            }
            return list;
        }
    }
}
