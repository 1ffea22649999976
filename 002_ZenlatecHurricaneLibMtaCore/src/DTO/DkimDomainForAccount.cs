/*
 * Groups the DKIM entries that the repository writes to one account's config.
 */
using System.Collections.Generic;

namespace Zenlatec.Hurricane.Lib.Mta.Core.DTO
{
    public class DkimDomainForAccount
    {
        public int AccountId;
        public List<DkimDomainEntry> Settings;
    }
}
