/*
 * Declares an attribute for interfaces that pairs an event sink type with an events interface
 * GUID. It also provides a lookup that finds the attribute on an interface or on one of the
 * interfaces it inherits. Each constructor accepts the sink as a Type or as a type name resolved
 * with Type.GetType. The GUID can be given as a Guid, a string, or an interface type whose
 * GuidAttribute is read. Private GetGuid helpers turn every form into a Guid and return Guid.Empty
 * when no value can be obtained.
 */
using System;
using System.Runtime.InteropServices;

namespace BrineLia
{
    /// <summary>
    /// Because the attribute is neither inherited nor repeatable, GetAttribute walks the base
    /// interfaces itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, Inherited = false, AllowMultiple = false)]
    public sealed class ComEventsAttribute : Attribute
    {
        #region Поля приватные...
        private Type _eventSinkType;

        private Guid _eventsGuid;
        #endregion


        #region Статические методы...

        /// <summary>
        /// Возвращает атрибут примененный к определенному интерфейсу.
        /// </summary>
        /// <param name="interfaceType">Тип интерфейса.</param>
        /// <returns></returns>
        public static ComEventsAttribute GetAttribute(Type interfaceType)
        {
            if (null == interfaceType)
                throw new System.ArgumentNullException("interfaceType");


            Type attributeType = typeof(ComEventsAttribute);
            // The direct attributes of the given type are checked first. Only if there are none
            // does the loop visit each interface returned by GetInterfaces, stopping at the first
            // one that carries the attribute.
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

            // Reached with an empty result when neither the type nor any of its interfaces has the
            // attribute.
            if (attributes == null || attributes.Length == 0)
                return null;

            return (ComEventsAttribute)attributes[0];
        }


        private static Guid GetGuid(Type interfaceType)
        {
            // Only interface types are considered; a class or null yields Guid.Empty.
            if (null == interfaceType || !interfaceType.IsInterface)
                return Guid.Empty;


            object[] attributes = interfaceType.GetCustomAttributes(
                typeof(GuidAttribute), false);

            if (attributes == null || attributes.Length == 0)
                return Guid.Empty;


            GuidAttribute guidAttribute = (GuidAttribute)attributes[0];

            if (guidAttribute == null || guidAttribute.Value == null
                || guidAttribute.Value.Length == 0)
            {
                return Guid.Empty;
            }


            Guid guid;
            try
            {
                // GuidAttribute text in an unrecognised format falls into the catch and gives
                // Guid.Empty.
                guid = new Guid(guidAttribute.Value);
            }
            catch (FormatException)
            {
                return Guid.Empty;
            }
            return guid;
        }


        private static Guid GetGuid(string guid)
        {
            if (guid == null || guid.Length == 0)
                return Guid.Empty;


            Guid _guid;
            try
            {
                _guid = new Guid(guid);
            }
            catch (FormatException)
            {
                // A string that does not parse as a GUID is treated as a type name. This lets the
                // GUID be given indirectly as the name of an interface that carries GuidAttribute.
                // An unresolved name gives Guid.Empty.
                Type interfaceType = Type.GetType(guid);
                if (null != interfaceType)
                    return GetGuid(interfaceType);

                return Guid.Empty;
            }

            return _guid;
        }
        #endregion


        #region Конструкторы...
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="eventSinkType">Тип сборки сервера объектов.</param>
        /// <param name="eventsGuid">Guid интерфейса.</param>
        public ComEventsAttribute(Type eventSinkType, Guid eventsGuid)
        {
            _eventSinkType = eventSinkType;
            _eventsGuid = eventsGuid;
        }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="eventSinkType">Тип сборки сервера.</param>
        /// <param name="eventsGuid">Строка содержащая Guid интерфейса, или его представленние.</param>
        public ComEventsAttribute(Type eventSinkType, string eventsGuid)
        {
            _eventSinkType = eventSinkType;
            _eventsGuid = GetGuid(eventsGuid);
        }


        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="eventSinkType">Строка содержащая полное имя типа.</param>
        /// <param name="eventsGuid">Guid интерфейса.</param>
        public ComEventsAttribute(string eventSinkType, Guid eventsGuid)
        {
            // Type.GetType returns null for a name it cannot resolve, so EventSinkType may be
            // null.
            _eventSinkType = Type.GetType(eventSinkType);
            _eventsGuid = eventsGuid;
        }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="eventSinkType">Строка содержащая полное имя типа.</param>
        /// <param name="eventsGuid">Строка содержащая Guid интерфейса, или его представленние.</param>
        public ComEventsAttribute(string eventSinkType, string eventsGuid)
        {
            _eventSinkType = Type.GetType(eventSinkType);
            _eventsGuid = GetGuid(eventsGuid);
        }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="eventSinkType">Тип сборки сервера.</param>
        /// <param name="interfaceType">Тип интерфейса.</param>
        public ComEventsAttribute(Type eventSinkType, Type interfaceType)
        {
            _eventSinkType = eventSinkType;
            _eventsGuid = GetGuid(interfaceType);
        }


        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="eventSinkType">Строка содержащая полное имя типа.</param>
        /// <param name="interfaceType">Тип интерфейса.</param>
        public ComEventsAttribute(string eventSinkType, Type interfaceType)
        {
            _eventSinkType = Type.GetType(eventSinkType);
            _eventsGuid = GetGuid(interfaceType);
        }
        #endregion


        #region Свойства...
        public Type EventSinkType
        {
            get { return _eventSinkType; }
        }

        public Guid EventsGuid
        {
            // Guid.Empty here means no GUID could be derived from the constructor argument.
            get { return _eventsGuid; }
        }
        #endregion
    }
}
