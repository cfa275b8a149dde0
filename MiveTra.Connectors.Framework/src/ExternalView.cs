namespace MiveTra.Connectors.Framework
{
	/// <summary>
	/// The external view desc with id and tag.
	/// </summary>
	public class ExternalView
	{
		/// <summary>
		/// Identifies the view; Tag carries caller data the framework does not interpret.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Free-form data passed through with the view, typed as object, so consumers must cast it
		/// themselves.
		/// </summary>
		public object Tag { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ExternalView"/> is deactivated.
		/// </summary>
		/// <value><c>true</c> if deactivated; otherwise, <c>false</c>.</value>
		public bool IsDeactivated { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether this instance is not running.
		/// </summary>
		/// <value><c>true</c> if this instance is not running; otherwise, <c>false</c>.</value>
		public bool IsNotRunning { get; set; }
	}
}
