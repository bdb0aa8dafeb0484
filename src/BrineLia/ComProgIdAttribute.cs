/*
 * Declares an interface-only attribute that carries a ProgId string, stored exactly as given. Its
 * lookup returns the attribute from the interface itself or, failing that, from the first of its
 * interfaces that has it.
 */
using System;
using System.Runtime.InteropServices;

namespace BrineLia
{
    [AttributeUsage(AttributeTargets.Interface, Inherited = false, AllowMultiple = false)]
    public sealed class ComProgIdAttribute : Attribute
    {
        #region Поля приватные...
        private string _value;
        #endregion


        #region Статические методы...

        /// <summary>
        /// Возвращает атрибут примененный к определенному интерфейсу.
        /// </summary>
        /// <param name="interfaceType">Тип интерфейса.</param>
        /// <returns></returns>
        public static ComProgIdAttribute GetAttribute(Type interfaceType)
        {
            if (null == interfaceType)
                throw new System.ArgumentNullException("interfaceType");


            Type attributeType = typeof(ComProgIdAttribute);
            // Only direct attributes are read here; the loop below covers base interfaces because
            // the attribute is declared non-inherited. Returns null when no attribute is found,
            // and a null type throws ArgumentNullException.
            object[] attributes = interfaceType.GetCustomAttributes(attributeType, false);

            if (attributes == null || attributes.Length == 0)
            {
                foreach (Type i in interfaceType.GetInterfaces())
                {
                    interfaceType = i;
                    attributes = interfaceType.GetCustomAttributes(attributeType, false);

                    if (attributes != null && attributes.Length != 0)
                        break;
                }
            }

            if (attributes == null || attributes.Length == 0)
                return null;

            return (ComProgIdAttribute)attributes[0];
        }
        #endregion


        #region Конструкторы...
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="value">ProgId.</param>
        public ComProgIdAttribute(string value)
        {
            _value = value;
        }
        #endregion


        #region Свойства...
        public string Value
        {
            get { return _value; }
        }
        #endregion
    }
}
