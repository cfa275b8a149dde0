/*
 * Covers small base services: a ServiceLocator that builds objects by resolving their constructor
 * parameters, console-exit signalling, GUID generators, tolerant string conversions, secure
 * strings, and a CallOrderedContext that runs queued callbacks one after another. The nested types
 * give the locator an interface to map, an abstract class, a dependency cycle, an optional
 * parameter and a constructor that needs the same type twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Threading;
using MiveTra.Base.Interfaces;
using Xunit;

namespace MiveTra.Base.Tests
{
    public class MiscTests
    {
        public interface IEngine { }
        public class Engine : IEngine { }
        public abstract class AbstractPart { }
        public class Car
        {
            public Car(IEngine engine, string name) { Engine = engine; Name = name; }
            public IEngine Engine; public string Name;
        }
        /// <summary>
        /// The constructor marked ServiceLocatorConstructor is used instead of the parameterless
        /// one; its abstract parameter cannot be built and, being marked optional, is passed as
        /// null.
        /// </summary>
        public class WithOptional
        {
            [ServiceLocatorConstructor]
            public WithOptional([ServiceLocatorOptional] AbstractPart part) { Part = part; }
            public WithOptional() { }
            public AbstractPart Part;
        }
        /// <summary>
        /// Hen and Egg each need the other, which the locator must report as a cycle instead of
        /// recursing without end.
        /// </summary>
        public class Hen { public Hen(Egg egg) { } }
        public class Egg { public Egg(Hen hen) { } }
        /// <summary>
        /// Needs Engine twice; the second request must not be mistaken for a cycle.
        /// </summary>
        public class Axle { public Axle(Engine left, Engine right) { Right = right; } public Engine Right; }

        // registrations, singletons and transients, constructor arguments, and the errors
        [Fact]
        public void ServiceLocatorResolves()
        {
            var locator = new ServiceLocator();
            locator.Register<IEngine, Engine>();
            // The extra argument 'blue' fills the string parameter the locator cannot build
            // itself, while IEngine comes from the registration.
            var car = locator.Resolve<Car>("blue");
            Assert.Equal("blue", car.Name);
            // Registrations are singletons by default, so the car holds the same engine that a
            // later Resolve returns.
            Assert.Same(car.Engine, locator.Resolve<IEngine>());
            Assert.Null(locator.Resolve<WithOptional>().Part);
            Assert.Throws<TypeAlreadyRegisteredException>(() => locator.Register<IEngine, Engine>());
            Assert.Throws<CannotInstantiateAbstractClassException>(() => locator.Resolve<AbstractPart>());
            Assert.Throws<CannotInstantiateInterfaceException>(() => locator.Resolve<IGuidGenerator>());
            Assert.Throws<CyclicDependencyException>(() => locator.Resolve<Hen>());
            Assert.NotNull(locator.Resolve<Axle>().Right);

            var transient = new ServiceLocator();
            // Passing true registers the type as transient, so every Resolve creates a new Engine.
            transient.Register<IEngine, Engine>(true);
            Assert.NotSame(transient.Resolve<IEngine>(), transient.Resolve<IEngine>());
        }

        // a console exit signals EndEvent; under Mono the receiver is inert
        [Fact]
        public void ConsoleExitAndWindowMessages()
        {
            using (var helper = new ConsoleExitHelper(false))
            {
                Assert.False(helper.EndEvent.WaitOne(0));
                // DoTerminate sets EndEvent, the event a waiting main loop watches.
                ConsoleExitHelper.DoTerminate(helper);
                Assert.True(helper.EndEvent.WaitOne(0));
            }
            var receiver = new WindowMessageReceiver();
            receiver.RegisterMessage(0x400);
        }

        // random and time-sequential GUIDs
        [Fact]
        public void GuidGenerators()
        {
            IGuidGenerator random = new DefaultGuidGenerator();
            Assert.NotEqual(random.NewGuid(), random.NewGuid());
            IGuidGenerator sequential = new DateTimeSequentialGuidGenerator();
            // The 20 ms pause spaces the calls so that each time-based GUID is taken at a
            // different moment.
            var guids = Enumerable.Range(0, 3).Select(i => { Thread.Sleep(20); return sequential.NewGuid(); }).ToList();
            Assert.Equal(3, guids.Distinct().Count());
        }

        // tolerant conversions, generic TryTo, languages and secure strings
        [Fact]
        public void Converters()
        {
            // A comma is accepted as the decimal separator, so '1,5' gives 1.5.
            Assert.Equal(1.5, "1,5".ToDouble());
            Assert.Equal(7, "7".TryTo<int>());
            // TryTo returns null instead of throwing, both for text that does not parse and for
            // null input.
            Assert.Null("x".TryTo<int>());
            Assert.Equal(12u, MiveTra.Base.Converters.TryTo<uint>("12"));
            Assert.Null(MiveTra.Base.Converters.TryTo<int>(null));
            // Cultures map to three-letter language codes and back, e.g. de-DE to DEU and CHS to
            // zh-CN.
            Assert.Equal("DEU", LanguageConverter.CultureInfoToFentavanThreeLetters(new CultureInfo("de-DE")));
            Assert.Equal("zh-CN", LanguageConverter.FentavanThreeLettersToCultureInfoName("CHS"));
            var secure = new SecureString();
            secure.CreatePassword("geheim");
            Assert.Equal("geheim", secure.GetPassword());
            Assert.True(secure.SecureStringEqual("geheim"));
        }

        // ordered calls run in order; an exception goes to the exception action; overflow is raised
        [Fact]
        public void OrderedCallbacks()
        {
            var order = new List<int>();
            var failures = new List<string>();
            int overflows = 0;
            // The queue holds 2 items while ten callbacks are queued in quick succession, so the
            // overflow event must fire at least once.
            using (var context = new CallOrderedContext(2))
            {
                context.QueueOverflowed += (s, e) => Interlocked.Increment(ref overflows);
                for (int i = 0; i < 10; i++)
                {
                    int n = i;
                    // The first delegate makes the value, the second consumes it on the context,
                    // and the third receives the value and the exception when the second throws.
                    CallAsyncHelper.CallClientOrdered(context, () => n.ToString(CultureInfo.InvariantCulture),
                        s => { Thread.Sleep(5); if (n == 5) throw new InvalidOperationException(s); lock (order) order.Add(n); },
                        (s, e) => { lock (failures) failures.Add(s + e.Message); });
                }
                var done = new ManualResetEvent(false);
                // Tasks run in queue order, so done is set only after all ten callbacks have
                // finished.
                context.AddTask(() => done.Set());
                Assert.True(done.WaitOne(5000));
            }
            // Despite the overflow every callback ran, in queue order, except 5, whose exception
            // went to the failure action as '5' followed by the message '5'.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 6, 7, 8, 9 }, order);
            Assert.Equal(new[] { "55" }, failures);
            Assert.True(overflows > 0);
        }
    }
}
