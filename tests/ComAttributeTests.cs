/*
 * Checks two COM attribute lookups and one release helper. ComProgIdAttribute and
 * ComEventsAttribute must be found on an interface and also on interfaces that inherit it.
 * ComEvents must pair its sink type with the Guid declared on the events interface.
 * COMUtils.ReleaseComRef must accept a plain object.
 */
using System;
using System.Runtime.InteropServices;
using BrineLia;
using Xunit;

namespace VisualLibrary.Tests
{
    public class ComAttributeTests
    {
        [Guid("6B29FC40-CA47-1067-B31D-00DD010662DA")]
        public interface IEvents { }

        public class Sink { }

        [ComProgId("Test.Server")]
        [ComEvents(typeof(Sink), typeof(IEvents))]
        public interface IServer { }

        public interface IDerived : IServer { }

        [Fact]
        public void AttributesFoundOnTypeAndThroughInterfaces()
        {
            Assert.Equal("Test.Server", ComProgIdAttribute.GetAttribute(typeof(IServer)).Value);
            // IDerived carries no attribute of its own, so this passes only if the lookup climbs
            // to the interfaces it inherits.
            Assert.Equal("Test.Server", ComProgIdAttribute.GetAttribute(typeof(IDerived)).Value);
            Assert.Null(ComProgIdAttribute.GetAttribute(typeof(IEvents)));

            var events = ComEventsAttribute.GetAttribute(typeof(IDerived));
            Assert.Equal(typeof(Sink), events.EventSinkType);
            // EventsGuid is taken from the Guid attribute on IEvents, which ComEvents names only
            // by type.
            Assert.Equal(new Guid("6B29FC40-CA47-1067-B31D-00DD010662DA"), events.EventsGuid);
            Assert.Throws<ArgumentNullException>(() => ComProgIdAttribute.GetAttribute(null));
        }

        [Fact]
        public void ReleaseIgnoresNonComObjectAndClearsReference()
        {
            object server = new Sink();
            // Sink is not a COM object, so the call must not throw, yet it still clears the
            // variable passed by ref.
            COMUtils.ReleaseComRef(ref server);
            Assert.Null(server);
        }
    }
}
