/*
 * Names two IIS versions, Iis7 and Iis8, as plain enumeration values.
 */
namespace Zenlatec.Hurricane.Lib.Web.Iis
{
	public enum IisVersion
	{
		Iis7,
		Iis8
	}
}
