/*
 * Stateless instance wrapper that fulfils IMtaConfigAccess by forwarding each call to MtaConfig's
 * static methods, so callers can hold the interface; deletion is not part of it.
 */
using Nini.Config;
using Zenlatec.Hurricane.Lib.Core.Data.Config;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Data.Config
{
    public class MtaConfigAdapter : IMtaConfigAccess
    {
        public IConfigSource GetSource(MtaConfigFileType configFileType, bool autoCreate = true)
        {
            return MtaConfig.GetSource(configFileType, autoCreate);
        }

        public IConfig GetConfig(MtaConfigFileType configFileType, string configSection, bool autoCreate = true)
        {
            return MtaConfig.GetConfig(configFileType, configSection, autoCreate);
        }
    }
}
