namespace SolnoRa.Runtime.Compression.Zip
{
	/// <summary>
	/// Zip extraction of the stored packages, done by SharpZipLib.
	/// </summary>
	public class FastZip : ICSharpCode.SharpZipLib.Zip.FastZip
	{
	}
}
