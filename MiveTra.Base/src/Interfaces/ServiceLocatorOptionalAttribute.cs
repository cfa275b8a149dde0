/*
 * Marks a constructor parameter for IServiceLocator; at most one mark per parameter, and the
 * attribute carries no data.
 */
using System;

namespace MiveTra.Base.Interfaces
{
	[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
	public sealed class ServiceLocatorOptionalAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceLocatorOptionalAttribute" /> class.
		/// </summary>
		public ServiceLocatorOptionalAttribute()
		{
		}
	}
}
