namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Kind of package the update service offers: a patch of installed modules or a module to
	/// install.
	/// </summary>
	public enum LiveUpdateTypes
	{
		Patch = 0,
		Module = 1
	}
}
