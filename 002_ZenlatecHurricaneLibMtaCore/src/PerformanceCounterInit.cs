/*
 * Registers a Windows performance counter category of eight counters for HTTP requests, MTA
 * connections, messages and recipients. In NoOverwrite mode an existing category is left as it is,
 * even if its counters differ. Overwrite deletes the category and creates it again. Code that
 * updates these counters must use the same category and counter names.
 */
using System;
using System.Diagnostics;

namespace Zenlatec.Hurricane.Lib.Mta.Core
{
	public static class PerformanceCounterInit
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Shared by the existence checks, deletion and creation; renaming it leaves any category
		/// under the old name registered.
		/// </summary>
		private const string InjectionApiCategory = "HurricaneServerHttpInjection";

		public enum PerformanceCounterInitMode
		{
			Overwrite, // Will overwrite any existing performance counters.
			NoOverwrite // Will not overwrite any existing performance counters.
		}

		/// <summary>
		/// A category's counters cannot be changed after creation, so edits to the set below take
		/// effect only with Overwrite or once the category is removed.
		/// </summary>
		public static void CreateInjectionApiPerformanceCounters(PerformanceCounterInitMode mode = PerformanceCounterInitMode.NoOverwrite)
		{

			if (mode.Equals(PerformanceCounterInitMode.Overwrite) && PerformanceCounterCategory.Exists(InjectionApiCategory))
			{
				Logger.Debug("Removing existing {0} performance counters before (re)creating them.", InjectionApiCategory);
				PerformanceCounterCategory.Delete(InjectionApiCategory);
			}

			// Checked again after a possible delete, so Overwrite always reaches creation.
			if (!PerformanceCounterCategory.Exists(InjectionApiCategory))
			{
				// Every counter is collected first, because Create registers the category with its
				// full counter list in one call.
				var counterDataCollection = new CounterCreationDataCollection();

				CounterCreationData totalOpenRequestsCounter =
				  new CounterCreationData();
				totalOpenRequestsCounter.CounterName = "Total open requests";
				totalOpenRequestsCounter.CounterHelp = "Total number of open http requests.";
				// NumberOfItems32 reports the raw value last written, which suits running totals
				// and open counts.
				totalOpenRequestsCounter.CounterType = PerformanceCounterType.NumberOfItems32;
				counterDataCollection.Add(totalOpenRequestsCounter);

				CounterCreationData requestsPerSecondCounter =
				  new CounterCreationData();
				requestsPerSecondCounter.CounterName = "Requests / sec";
				requestsPerSecondCounter.CounterHelp = "Number of http requests attempted per second";
				// RateOfCountsPerSecond32 reports the change between two samples divided by the
				// seconds between them, e.g. a count rising from 100 to 400 over 3 seconds reads
				// 100 per second.
				requestsPerSecondCounter.CounterType = PerformanceCounterType.RateOfCountsPerSecond32;
				counterDataCollection.Add(requestsPerSecondCounter);

				CounterCreationData newConnectionsPerSecondCounter =
				  new CounterCreationData();
				newConnectionsPerSecondCounter.CounterName = "mta connections / sec";
				newConnectionsPerSecondCounter.CounterHelp = "Number of connections attempted per second";
				newConnectionsPerSecondCounter.CounterType = PerformanceCounterType.RateOfCountsPerSecond32;
				counterDataCollection.Add(newConnectionsPerSecondCounter);

				CounterCreationData openSessionsCounter =
				  new CounterCreationData();
				openSessionsCounter.CounterName = "mta connections open";
				openSessionsCounter.CounterHelp = "Total number of mta open connections";
				openSessionsCounter.CounterType = PerformanceCounterType.NumberOfItems32;
				counterDataCollection.Add(openSessionsCounter);

				CounterCreationData totalMessagesProcessedCounter =
				  new CounterCreationData();
				totalMessagesProcessedCounter.CounterName = "messages processed";
				totalMessagesProcessedCounter.CounterHelp = "Total number of messages processed since service started";
				totalMessagesProcessedCounter.CounterType =
				  PerformanceCounterType.NumberOfItems32;
				counterDataCollection.Add(totalMessagesProcessedCounter);

				CounterCreationData messagesProcessedPerSecondCounter =
				  new CounterCreationData();
				messagesProcessedPerSecondCounter.CounterName = "messages processed / sec";
				messagesProcessedPerSecondCounter.CounterHelp = "Total number of messages processed per second";
				messagesProcessedPerSecondCounter.CounterType =
				  PerformanceCounterType.RateOfCountsPerSecond32;
				counterDataCollection.Add(messagesProcessedPerSecondCounter);

				CounterCreationData totalRecipientsProcessedCounter =
				  new CounterCreationData();
				totalRecipientsProcessedCounter.CounterName = "recipients processed";
				totalRecipientsProcessedCounter.CounterHelp = "Total number of recipients processed since service started";
				totalRecipientsProcessedCounter.CounterType = PerformanceCounterType.NumberOfItems32;
				counterDataCollection.Add(totalRecipientsProcessedCounter);

				CounterCreationData recipientsProcessedPerSecondCounter =
				  new CounterCreationData();
				recipientsProcessedPerSecondCounter.CounterName = "recipients processed / sec";
				recipientsProcessedPerSecondCounter.CounterHelp = "Number of recipients processed per second";
				recipientsProcessedPerSecondCounter.CounterType =
				  PerformanceCounterType.RateOfCountsPerSecond32;
				counterDataCollection.Add(recipientsProcessedPerSecondCounter);

				try
				{
					// MultiInstance lets each writer use its own named instance of these counters.
					PerformanceCounterCategory.Create(InjectionApiCategory, "Hurricane Server Performance Counters",
					  PerformanceCounterCategoryType.MultiInstance, counterDataCollection);
				}
				catch (Exception ex)
				{
					Logger.Fatal(ex.ToString());
					// Logged as fatal and rethrown, so the caller decides whether to continue; the
					// success message is then not logged.
					throw;
				}

				Logger.Info("Successfully created {0} performance counters.", InjectionApiCategory);
			}
		}
	}
}
