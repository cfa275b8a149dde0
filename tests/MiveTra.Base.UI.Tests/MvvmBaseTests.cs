/*
 * Exercises the MVVM helpers with small cases. A nested view model raises PropertyChanged from an
 * expression that names its property. Relay commands forward Execute and CanExecute to their
 * delegates, and an edit command returns the value its delegate builds. A dispatcher wrapper runs
 * a delegate straight on the calling thread. Each test builds its own objects, so no test depends
 * on another's state.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Xunit;

namespace MiveTra.Base.UI.Tests
{
    /// <summary>
    /// NotifyPropertyChangedBase, RelayCommand, RelayEditCommand, DispatcherWrapper.
    /// </summary>
    public class MvvmBaseTests
    {
        /// <summary>
        /// The setter stores the value before it raises the change, so a handler that reads Count
        /// already sees the new value.
        /// </summary>
        private class ViewModel : NotifyPropertyChangedBase
        {
            private int _Count;

            public int Count
            {
                get { return _Count; }
                set
                {
                    _Count = value;
                    RaisePropertyChanged(() => Count);
                }
            }

            /// <summary>
            /// Reports whether the inherited _Logger is set; the test expects it to be set right
            /// after construction.
            /// </summary>
            public bool HasLogger
            {
                get { return _Logger != null; }
            }
        }

        [Fact]
        public void RaisePropertyChanged_NamesThePropertyOfTheExpression()
        {
            var viewModel = new ViewModel();
            var names = new List<string>();
            viewModel.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            viewModel.Count = 3;

            // Exactly one entry, whose name comes from the lambda body; a second entry would mean
            // the setter raised the event twice.
            Assert.Equal(new[] { "Count" }, names);
            Assert.True(viewModel.HasLogger);
        }

        [Fact]
        public void RelayCommand_RelaysExecuteAndCanExecute()
        {
            object executed = null;
            // The predicate casts its parameter to int, so it is only given ints here: 1 fails the
            // "> 1" test and 2 passes it.
            var command = new RelayCommand(p => executed = p, p => (int)p > 1);
            // Built without a predicate, and then it answers true for any parameter, including
            // null.
            var always = new RelayCommand(p => { });

            command.Execute(5);

            Assert.Equal(5, executed);
            Assert.False(command.CanExecute(1));
            Assert.True(command.CanExecute(2));
            Assert.True(always.CanExecute(null));
            // A null execute delegate is rejected when the command is built, not on its first
            // Execute.
            Assert.Throws<ArgumentNullException>(() => new RelayCommand(null));
        }

        [Fact]
        public void RelayEditCommand_ReturnsTheNewValue()
        {
            var command = new RelayEditCommand((value, parameter) => value + "/" + parameter);

            // The delegate receives the current value and the parameter, so "C:\data" + "/" +
            // "Open" gives "C:\data/Open".
            Assert.Equal(@"C:\data/Open", command.Execute(@"C:\data", "Open"));
        }

        [Fact]
        public void DispatcherWrapper_InvokesOnItsOwnThreadDirectly()
        {
            var wrapper = new DispatcherWrapper();
            int threadId = 0;

            // Invoke takes the delegate and its argument array and returns the delegate's result
            // as object: 21 * 2 = 42.
            object result = wrapper.Invoke(new Func<int, int>(i =>
            {
                threadId = Thread.CurrentThread.ManagedThreadId;
                return i * 2;
            }), new object[] { 21 });

            Assert.False(wrapper.InvokeRequired);
            Assert.Equal(42, result);
            // The same thread id shows the delegate ran synchronously on the caller's thread and
            // was not queued.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, threadId);
        }
    }
}
