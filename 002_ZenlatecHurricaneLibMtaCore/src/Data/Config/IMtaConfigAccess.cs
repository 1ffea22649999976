/*
 * Contract for loading system-wide Nini config sources or named sections by file type;
 * MtaConfigAdapter implements it.
 */
using Nini.Config;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Data.Config
{
    public interface IMtaConfigAccess
    {
        IConfigSource GetSource(MtaConfigFileType configFileType, bool autoCreate = true);

        IConfig GetConfig(MtaConfigFileType configFileType, string configSection, bool autoCreate = true);
    }
}
