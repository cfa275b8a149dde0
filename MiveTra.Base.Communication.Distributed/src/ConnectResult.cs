/*
 * Holds a connect outcome: an interface type and an exception, both null until assigned.
 */
using System;
using MiveTra.Base.Communication.Distributed.Proxy;

namespace MiveTra.Base.Communication.Distributed
{
    #region ConnectResult

    public class ConnectResult
    {
        public Type ServerInterface { get; set; }

        public Exception ServerExceptionOnError { get; set; }
    }

    #endregion
}
