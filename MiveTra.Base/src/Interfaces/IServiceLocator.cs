using System;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Interfaces
{
	/// <summary>
	/// Provides a central place to attach and detach services.
	/// </summary>
	/// <remarks>
	/// This class follows a singleton-like approach.<br />
	/// It is a pattern instance of the service locator pattern
	/// as defined in Core J2EE patterns.
	/// </remarks>
	public interface IServiceLocator
	{
		/// <summary>
		/// Registers an existing instance under T.
		/// </summary>
		void Register<T>(T instance) where T : class;

		/// <summary>
		/// The types appear only as type parameters, which is why this analysis rule is suppressed.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
		void Register<TFrom, TTo>(bool alwaysCreateNewInstance = false)
			where TFrom : class
			where TTo : TFrom;

		/// <summary>
		/// The params overloads pass constructor arguments to the created instance.
		/// </summary>
		T Resolve<T>() where T : class;

		object Resolve(Type type);

		T Resolve<T>(params object[] args) where T : class;

		object Resolve(Type type, params object[] args);
	}
}
