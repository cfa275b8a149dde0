namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// Provides an abstraction to the actual error handling.
    /// </summary>
    /// <remarks>
    /// This interface is primarily provided to allow component tests
    /// to work properly even without a regular main window.
    /// </remarks>
    public interface IErrorHandler
    {
        /// <summary>
        /// Notifies the user about an unhandled, fatal exception and exits the application afterwards.
        /// </summary>
        /// <remarks>
        /// This method is supposed to be called only upon unhandled exceptions, that occured
        /// in the main thread of the application. Note that there is another way to deal with
        /// unhandled exceptions, that occur in background threads.
        /// </remarks>
        /// <param name="messageText">The error message(ready to be displayed to the user).</param>
        void FatalApplicationExit(string messageText);
    }
}
