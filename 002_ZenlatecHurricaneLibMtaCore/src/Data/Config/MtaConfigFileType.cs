/*
 * Selects which system-wide configuration or list file MtaConfig resolves; paths are chosen by
 * matching names in a switch, so the numeric values play no part.
 */
namespace Zenlatec.Hurricane.Lib.Mta.Core.Data.Config
{
    public enum MtaConfigFileType
    {
        General,
        Accounts,
        GlobalDeliveryRules,
        SmartDeliveryRules,
        Alerts,
        Plugins,
        Interfaces,
        OptimizedFailureStrings,
        FailureCodeList,
        BounceSignatures,
        SuppressionCodeList,
        ResponseTranslations,
        TextBodyTranslations,
        CloudAccounts,
        AccountDeliveryRulesTemplate,
        AccountGeneralTemplate
    }
}
