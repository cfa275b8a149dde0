/*
 * Checks the row types that are compiled at run time: one factory cached per column count, rows
 * that raise PropertyChanged, reading and writing properties by name, and the case-insensitive
 * DynamicDictionary. The missing-name test sends log4net output to an in-memory appender through a
 * temporary config file, so it can find the warning the factory logs. Another test uses reflection
 * to plant a null in the factory's private static cache. The tests therefore share that static
 * state, and each one uses its own column count so their cache entries stay apart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net.Appender;
using Microsoft.CSharp.RuntimeBinder;
using MiveTra.Base.Logging;
using MiveTra.Base.UserGuidedSystem.UI;
using Xunit;
using Level = log4net.Core.Level;

namespace MiveTra.Base.UserGuidedSystem.UI.Tests
{
    public class DynamicFactoryTests
    {
        // one shared factory per column count; rows compiled once, 15 + 10·n properties that
        // raise PropertyChanged, the enum DataType stored in its int property as the view model does
        [Fact]
        public void RowTypeIsCompiledOnceAndRaisesPropertyChanged()
        {
            // Asking again for the same count returns the same instance, so all rows of one width
            // share one compiled type.
            DynamicFactory factory = DynamicFactory.GetDynamicClassFactory(3);
            Assert.Same(factory, DynamicFactory.GetDynamicClassFactory(3));

            object row = factory.Create();
            object other = factory.Create();
            Assert.Equal("DynamicCodeGeneration.Row", row.GetType().FullName);
            Assert.Same(row.GetType(), other.GetType());
            Assert.NotSame(row, other);
            // 45 = 15 fixed properties + 10 per column × 3 columns.
            Assert.Equal(45, row.GetType().GetProperties().Length);

            var changed = new List<string>();
            ((INotifyPropertyChanged)row).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            factory.SetProperty(row, "ParameterValue2", "12.5");
            factory.SetProperty(row, "DataType", DataTypeOfDataItem.Parameter);

            Assert.Equal("12.5", factory.GetProperty(row, "ParameterValue2"));
            // The enum value Parameter reads back as the int 1, not as the enum.
            Assert.Equal(1, factory.GetProperty(row, "DataType"));
            // Values belong to each instance: the second row of the same type is untouched.
            Assert.Null(factory.GetProperty(other, "ParameterValue2"));
            // One event per set, in call order, each named after the property that changed.
            Assert.Equal(new[] { "ParameterValue2", "DataType" }, changed);
            // The generated property is public, so the dynamic binder reaches it directly.
            Assert.Equal("12.5", ((dynamic)row).ParameterValue2);
        }

        // A missing name: GetProperty throws, SetProperty warns and leaves the row unchanged
        [Fact]
        public void MissingPropertyThrowsOnGetAndWarnsOnSet()
        {
            // A unique file name keeps repeated or parallel runs from sharing one config file.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ugs-" + Guid.NewGuid().ToString("N") + ".log4net");
            File.WriteAllText(file, "<log4net><appender name='mem' type='log4net.Appender.MemoryAppender' />" +
                                    "<root><level value='ALL' /><appender-ref ref='mem' /></root></log4net>");
            // This is the project's own LogManager; the assertions below read log4net's
            // repositories directly by their full names.
            LogManager.Init(file);

            DynamicFactory factory = DynamicFactory.GetDynamicClassFactory(1);
            object row = factory.Create();
            // With one column there is no ParameterValue1, so reading it throws instead of
            // returning null.
            Assert.Throws<ArgumentException>(() => factory.GetProperty(row, "ParameterValue1"));

            factory.SetProperty(row, "ParameterValue1", "x");
            // "as string" turns non-string values into null, so only a string property that was
            // written could fail this check.
            Assert.All(row.GetType().GetProperties(), p => Assert.Null(p.GetValue(row, null) as string));

            // Gathers the events of every memory appender in every repository and keeps those
            // whose logger name ends in DynamicFactory, ignoring case.
            var events = log4net.LogManager.GetAllRepositories().SelectMany(r => r.GetAppenders()).OfType<MemoryAppender>()
                .SelectMany(a => a.GetEvents()).Where(e => e.LoggerName.EndsWith("DynamicFactory", StringComparison.OrdinalIgnoreCase));
            Assert.Contains(events, e => e.Level == Level.Warn && e.RenderedMessage == "The property 'ParameterValue1' does not exist.");
        }

        // Mend: a failed construction leaves null under the key; the next call must retry, not
        // throw on the duplicate key
        [Fact]
        public void NullCachedByFailedConstructionIsRetried()
        {
            // Reads the private static cache by reflection; the test relies on keys of the form
            // "_" plus the column count.
            var cache = (Dictionary<string, object>)typeof(DynamicFactory)
                .GetField("_RowClassesCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            cache["_7"] = null;

            DynamicFactory factory = DynamicFactory.GetDynamicClassFactory(7);
            Assert.NotNull(factory);
            // After the retry the real factory takes the place of the null, so the next call is a
            // plain cache hit.
            Assert.Same(factory, DynamicFactory.GetDynamicClassFactory(7));
        }

        // DynamicDictionary: names are case-insensitive, an unknown name fails the dynamic call
        [Fact]
        public void DynamicDictionaryIgnoresCaseAndRejectsUnknownNames()
        {
            dynamic bag = new DynamicDictionary();
            bag.Value = 1;
            bag.VALUE = 2;
            Assert.Equal(2, bag.value);
            // One entry, because "Value" and "VALUE" name the same key.
            Assert.Equal(1, bag.Count);
            // The cast to object forces the member read to bind, and an unknown name then throws
            // instead of yielding null.
            Assert.Throws<RuntimeBinderException>(() => (object)bag.Missing);
        }
    }
}
