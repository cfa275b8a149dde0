using System;

namespace MiveTra.Base.Interfaces
{
	/// <summary>
	/// Decorates a constructor for automatic initialization by a <see cref="IServiceLocator"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false)]
	public sealed class ServiceLocatorConstructorAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceLocatorConstructorAttribute" /> class.
		/// </summary>
		public ServiceLocatorConstructorAttribute()
		{
		}
	}
}
