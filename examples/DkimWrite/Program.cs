using System;
using System.IO;
using System.Linq;
using Nini.Config;
using Zenlatec.Hurricane.Lib.Mta.Core.Data;
using Zenlatec.Hurricane.Lib.Mta.Core.Data.Config;
using Zenlatec.Hurricane.Lib.Mta.Core.DTO;
using Zenlatec.Hurricane.Lib.Mta.Core.Firebird;

namespace Zenlatec.Hurricane.Examples
{
    /// <summary>
    /// Writes the DKIM entries given on the command line into the accounts' domainkeys.config files,
    /// then prints each written file and what one stored key decrypts to.
    /// </summary>
    public static class DkimWrite
    {
        public static int Main(string[] args)
        {
            // Exit code 2 means bad usage; 0 means the run finished.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: DkimWrite.exe SERVERID,DOMAIN,SELECTOR,KEY[,cname][,inactive] ...");
                Console.Error.WriteLine("ServerId 1 is the shared default entry; any other ServerId is an account id.");
                return 2;
            }
            // Fewer than four fields throws IndexOutOfRangeException, and a non-numeric ServerId
            // throws FormatException. A key therefore cannot hold a comma. Flags after the key
            // match exactly, case-sensitively and in any order; unknown ones are ignored. For
            // example, "5,example.com,sel1,KEY,cname" is active and uses a CNAME.
            var entries = args.Select(arg => arg.Split(',')).Select(f => new DkimDomainEntry
            {
                ServerId = int.Parse(f[0]),
                Domain = f[1],
                Selector = f[2],
                PrivateKey = f[3],
                UseCname = f.Skip(4).Contains("cname"),
                Active = !f.Skip(4).Contains("inactive"),
                LastUpdate = DateTime.Now
            }).ToList();

            var repository = new DkimDomainNiniRepository();
            Console.WriteLine("Write: " + repository.Write(entries));

            IConfig oneKey = null;
            foreach (var accountId in repository.LastDataSet.Keys)
            {
                var basePath = Accounts.GetAccountBasePath(accountId.ToString());
                var file = Path.Combine(basePath, "config", "domainkeys.config");
                Console.WriteLine();
                // With an empty base path, Path.Combine gives the relative
                // "config\domainkeys.config". The length check stops a file in the current folder
                // being read as the account's file.
                if (basePath.Length == 0 || !File.Exists(file))
                {
                    Console.WriteLine("Account {0}: nothing written (no base path, or no active entry).", accountId);
                    continue;
                }
                Console.WriteLine("Account {0} ({1}): {2}", accountId, Accounts.GetAccountName(accountId.ToString()), file);
                Console.WriteLine(File.ReadAllText(file));
                // The null-coalescing keeps the first section found, so later accounts are not
                // read again for it.
                oneKey = oneKey ?? MtaAccountConfig.GetSource(MtaAccountConfigFileType.DomainKeys, accountId.ToString(), basePath, false).Configs.FirstOrDefault();
            }
            if (oneKey != null)
            {
                // This prints the decrypted private key to the console.
                Console.WriteLine("[{0}] PrivateKey decrypts to: {1}", oneKey.Name, Encryption.Decrypt(oneKey.Get("PrivateKey")));
            }
            return 0;
        }
    }
}
