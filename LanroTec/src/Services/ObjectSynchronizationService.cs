using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LanroTec.Models;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace LanroTec.Services
{
    /// <summary>
    /// Brings the server's content into the database: all lists at once, and the details of an
    /// object when they are needed.
    /// </summary>
    public class ObjectSynchronizationService
    {
        readonly ImpulsDataBase database;
        readonly ImpulsRestClient restClient;

        public ObjectSynchronizationService()
        {
            database = DependencyService.Get<ImpulsDataBase>();
            restClient = DependencyService.Get<ImpulsRestClient>();
        }

        /// <summary>
        /// Loads the objects, the tours with their stations, the web views and the audio items and
        /// stores them with the server's data version. When the server cannot be reached the
        /// database stays as it is.
        /// </summary>
        public async Task FullSynchronization()
        {
            try
            {
                var dataVersion = await restClient.GetDataVersionAsync();
                var objects = await restClient.GetObjectsAsync();
                var tours = await restClient.GetToursAsync();
                var webviews = await restClient.GetWebviewsAsync();
                var audios = await restClient.GetAudiosAsync();
                await database.StoreSynchronizationAsync(dataVersion, objects, tours, webviews, audios);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Synchronises again when the server's data version differs from the stored one; without a
        /// connection the app goes on with what it has.
        /// </summary>
        public async Task ReSyncIfNeccessary()
        {
            string dataVersion;
            try
            {
                dataVersion = await restClient.GetDataVersionAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return;
            }

            if (dataVersion != database.GetDataVersion())
            {
                await FullSynchronization();
            }
        }

        /// <summary>
        /// The object with its pictures, references and videos: from the database when its details
        /// are stored, else from the server, and then stored. Null when neither has it.
        /// </summary>
        public async Task<ImpulsObject> GetObjectSmartly(int objectId)
        {
            string id = objectId.ToString(CultureInfo.InvariantCulture);
            var stored = await database.GetObjectWithDetailsAsync(id);
            if (stored != null && stored.HasDetails)
                return stored;

            ImpulsObject loaded;
            try
            {
                loaded = await restClient.GetObjectAsync(id);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
            if (loaded == null)
                return null;

            loaded.Images = loaded.Images ?? new List<ImpulsMediaPicture>();
            loaded.References = loaded.References ?? new List<ImpulsReference>();
            loaded.Videos = loaded.Videos ?? new List<ImpulsMediaVideo>();
            await database.SaveObjectDetailsAsync(loaded);
            return loaded;
        }

        public bool IsAllObjectsCached() => database.AreAllObjectsDetailed();

        /// <summary>
        /// Loads the details of every object whose details are not stored yet.
        /// </summary>
        public async Task SyncAllObjects()
        {
            var objects = await database.GetQueryable<ImpulsObject>().Where(o => !o.HasDetails).ToListAsync();
            foreach (var impulsObject in objects)
            {
                await GetObjectSmartly(int.Parse(impulsObject.Id, CultureInfo.InvariantCulture));
            }
        }
    }
}
