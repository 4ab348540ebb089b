namespace de.lorvetor.belvatra.mediator
{
	/// <summary>
	/// This delegate is used if the Mediator main window runs in a different thread
	/// and we need to call a method of this window.
	/// </summary>
	delegate void AddTextDelegate (string output);
}
