namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// The result code of the item access.
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// Item read/write were successful (no error).
        /// </summary>
        Success = 0,

        /// <summary>
        /// Unknown error. Description can be found in <see cref="ItemResult.ErrorText"/>.
        /// </summary>
        UnknownFailure = -1,

        /// <summary>
        /// Item provider read/write called while the provider is not connected. Call <see cref="IProviderItem.Connected"/> to see if connect state is connected.
        /// </summary>
        Deactivated = -2,

        /// <summary>
        /// This item provider is not supported by the library you're using.
        /// </summary>
        UnknownProvider = -3,

        /// <summary>
        /// This action is not implemented within the library.
        /// </summary>
        NotImplemented = -4,

        /// <summary>
        /// The underlying item provider reported an unknown driver error.
        /// </summary>
        UnknownDriver = -5,

        /// <summary>
        /// The file name or network address, the item provider tried to resolve, is invalid.
        /// </summary>
        InvalidAddress = -6,

        /// <summary>
        /// The item provider reported an error.
        /// </summary>
        ProviderError = -7,

        /// <summary>
        /// The item provider is not connected (please call Connect).
        /// </summary>
        NotConnected = -8,

        /// <summary>
        /// The item provider is allready connected.
        /// </summary>
        AlreadyConnected = -9,

        /// <summary>
        /// Configuration needed for this kind of communication driver could not be found.
        /// </summary>
        ConfigurationNotFound = -10,

        /// <summary>
        /// The type of the item and so the necessary item provider does not fit to the item manager. 
        /// </summary>
        ItemManagerMismatch = -11,

        /// <summary>
        /// The underlying driver (item manager) is unknown.
        /// </summary>
        UnknownItemManager = -12,

        /// <summary>
        /// The server is not available.
        /// </summary>
        ServerNotAvailable = -14,
    }
}
