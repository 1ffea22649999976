/*
 * Names the per-account configuration files that account config access chooses between.
 */
namespace Zenlatec.Hurricane.Lib.Mta.Core.Data.Config
{
    public enum MtaAccountConfigFileType
    {
        General,
        DeliveryRules,
        DomainKeys,
        BillingData
    }
}
