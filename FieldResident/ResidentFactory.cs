/*
 * Builds a Resident by first asking the cache service for a new resident id and then asking the
 * management service for plant descriptions, keeping only started plants. Each query opens its own
 * temporary channel and closes it afterwards. Failed calls are retried every ten seconds with no
 * limit, so Create blocks until both services answer.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using FieldCache.DataContract;
using FieldDataServer.ManagementContract;
using Utils;

namespace FieldResident
{
	public class ResidentFactory
	{
		/// <summary>
		/// Overwritten by each Create call.
		/// </summary>
		private static Resident resident;

		public static Resident Create()
		{
            var config = GetConfig();
            // The Resident is returned unstarted; the caller must call Start.
            resident = new Resident(new TimerWrapper(1000), config);

		    return resident;
		}

		private static FieldDataServerConfig GetConfig()
		{
			var residentId = GetResidentId();
			var plantIds = GetPlantIds();
	
			return new FieldDataServerConfig
			{
				Idx = residentId,
				PlantIds = plantIds
			};
		}

		private static Guid[] GetPlantIds()
		{
			Trace.TraceInformation("Создаем канал для plantManagement");
			var cf = new ChannelFactory<IFieldDataServerManagement>("management");
			Trace.TraceInformation("Открываем канал PlantManagement");
			IPlantManagement client = cf.CreateChannel();

			PlantDescription[] plantDescriptions;
			// Retries without limit, sleeping 10 seconds after each failure.
			while (true)
			{
				try
				{
					Trace.TraceInformation("Запрос PlantDescriptions");
					plantDescriptions = client.GetPlantDescriptions();
					break;
				}
				catch (Exception e)
				{
					Trace.TraceError(e.Message);
					Thread.Sleep(10000);
				}
			}

		    ChannelCleaner.CloseChannel(client);
		    ChannelCleaner.CloseChannel(cf);

			// The plant list is fixed at this moment, so plants started later are not polled by
			// this Resident.
			return plantDescriptions
				.Where(p => p.State == PlantDescription.StateEnum.Started)
				.Select(plant => plant.Id)
				.ToArray();
		}

		private static int GetResidentId()
		{
			Trace.TraceInformation("Создаем канал для cache");
			var cf = new ChannelFactory<ICacheReceiver>("cache");
			Trace.TraceInformation("Открываем канал Cache");
			var residentId = 0;
			var client = cf.CreateChannel();
			while (true)
			{
				try
				{
					Trace.TraceInformation("Запрос Resident Id");
					// Each successful call obtains a fresh id from the cache.
					residentId = client.GetNewResidentId();
					Trace.TraceInformation("ResidentId = " + residentId);
					break;
				}
				catch (Exception e)
				{
					Trace.TraceError(e.Message);
					Thread.Sleep(10000);
				}
			}
			ChannelCleaner.CloseChannel(client);
			ChannelCleaner.CloseChannel(cf);
			return residentId;
		}
	}
}
