namespace ServiceProvider.Common.Enums
{
    /// <summary>
    /// Differs from System.ServiceProcess.ServiceControllerStatus
    /// </summary>
    public enum State
    {
	    // Inactive could also mean "Starting" - thus do with order. -1 would be better but cannot be serialized easily, and it requires an update in SeP.
		Inactive = 0,
		/// <summary>
		/// Members are numbered implicitly, so inserting one in the middle changes the numbers sent
		/// as status.
		/// </summary>
		Broken,
		MissingConfiguration,
		Starting,
		Running,
		BeingStopped,
		Stopping
	}
}
