/*
 * Lists the product's sites; each value's ToString text is used as an IIS site name.
 */
namespace Zenlatec.Hurricane.Lib.Web
{
    public enum HurricaneSite
    {
        MtaControlPanel,
        MtaWebService,
        MtaWebLogger,
        MtaRestApi,
        MtaWebApi
    }
}
