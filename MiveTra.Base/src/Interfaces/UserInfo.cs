/*
 * Abstract user record: a name and a UserGroup, settable only by subclasses.
 */
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Interfaces
{
    public abstract class UserInfo
    {
        public string Name { get; protected set; }

        public UserGroup UserGroup { get; protected set; }
    }
}
