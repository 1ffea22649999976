/*
 * Holds one DKIM signing record; the Nini repository groups these by ServerId and writes each as a
 * section of an account's domain keys config file.
 */
using System;

namespace Zenlatec.Hurricane.Lib.Mta.Core.DTO
{
	public class DkimDomainEntry
	{
		public string Id { get; set; }
		public string Domain { get; set; }
		public string Selector { get; set; }
		public string PrivateKey { get; set; }
		public int ServerId { get; set; }
		public bool Active { get; set; }
		public bool UseCname { get; set; }
		public DateTime LastUpdate { get; set; }

		/// <summary>
		/// Fixed values that the repository passes as section defaults; they cannot be changed
		/// after construction.
		/// </summary>
		public readonly string Password = string.Empty;
		public readonly int SignatureExpirationDays = 30;
		public readonly string Notes = string.Empty;
		public readonly string Method = "DKIM";
		public readonly string HeaderCanonicalization = "Relaxed";
		public readonly string BodyCanonicalization = "Relaxed";
	}
}
