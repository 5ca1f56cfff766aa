namespace Tornelio
{
	/// <summary>
	/// Interface idiom.
	/// </summary>
	public enum InterfaceIdiom
	{
		Phone,
		Tablet
	}
}
