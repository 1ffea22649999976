/*
 * Contract for loading per-account Nini config sources or named sections, picked by file type and
 * account id, with an optional base path and auto-create flag.
 */
using Nini.Config;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Data.Config
{
    public interface IMtaAccountConfigAccess
    {
        IConfigSource GetSource(MtaAccountConfigFileType configFileType, string accountId, string basepath = "",
            bool autoCreate = true);

        IConfig GetConfig(MtaAccountConfigFileType configFileType, string configSection, string accountId,
            string basepath = "", bool autoCreate = true);
    }
}
