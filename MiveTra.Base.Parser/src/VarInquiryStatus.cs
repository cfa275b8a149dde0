namespace MiveTra.Base.Parser
{
    /// <summary>
    /// Status code returned from a relaxed variable inquiry
    /// </summary>
    internal enum VarInquiryStatus
    {
        /// <summary>
        /// Result of a variable lookup: found, unknown name, or failed inquiry.
        /// </summary>
        Ok,
        VarUnknown,
        InquiryFailure
    }
}
