namespace solrilin.minicooper.reader
{
	public delegate void ReaderStatusHandler(ReaderStatus s);
	public delegate void ReaderTagHandler(TagEvent t);

	/// <summary>
	/// If Bluetooth, which sub-stack: Widcomm, Toshiba or Microsoft
	/// </summary>
	public enum StackType
	{
		/// <summary>
		/// First member, so an unset StackType defaults to unknown.
		/// </summary>
		unknown,
		Microsoft,
		Widcomm,
		Toshiba
	}
}
