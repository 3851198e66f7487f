/*
 * Keeps the app's local SQLite store: one table per content type plus a DataInfo table whose
 * single row, with Id 0, holds the initialised flag, the data version and the start count. The
 * constructor creates the tables synchronously and seeds that row, so every later Info() call
 * finds it. StoreSynchronizationAsync clears all content tables and refills them in one
 * transaction. SaveObjectDetailsAsync later adds one object's pictures, references and videos and
 * sets its HasDetails flag. GetObjectWithDetailsAsync puts them back together through their
 * FK_Object keys. DataInfo reads and the detail count run synchronously on the underlying
 * connection; everything else goes through the async connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanroTec.Models;
using SQLite;

namespace LanroTec.Services
{
    /// <summary>
    /// The app's SQLite database in the local application data folder: the content of the server
    /// and the app's own state (initialised, data version, number of starts).
    /// </summary>
    public class ImpulsDataBase
    {
        /// <summary>
        /// The one row of the app's own state.
        /// </summary>
        class DataInfo
        {
            /// <summary>
            /// Only row 0 is ever created or read; the constructor inserts it with default values:
            /// not initialised, no version, zero starts.
            /// </summary>
            [PrimaryKey]
            public int Id { get; set; }
            public bool Initialized { get; set; }
            public string DataVersion { get; set; }
            public int AppStarts { get; set; }
        }

        /// <summary>
        /// Shared by all methods; the synchronous parts take its underlying connection and hold
        /// that connection's lock while they use it.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        public ImpulsDataBase()
        {
            // Creates the folder before opening the file, because SQLite does not create missing
            // directories.
            Directory.CreateDirectory(DataFolder);
            database = new SQLiteAsyncConnection(Path.Combine(DataFolder, "impuls.db3"));
            // Setup runs synchronously in the constructor, so the tables and the state row exist
            // before any other method is called.
            var connection = database.GetConnection();
            using (connection.Lock())
            {
                connection.CreateTable<ImpulsObject>();
                connection.CreateTable<ImpulsMediaPicture>();
                connection.CreateTable<ImpulsMediaAudio>();
                connection.CreateTable<ImpulsMediaVideo>();
                connection.CreateTable<ImpulsReference>();
                connection.CreateTable<ImpulsTour>();
                connection.CreateTable<ImpulsTourStation>();
                connection.CreateTable<ImpulsWebview>();
                connection.CreateTable<DataInfo>();
                // Seeds the state row only on the first run; on later runs the existing row keeps
                // its version and start count.
                if (connection.Find<DataInfo>(0) == null)
                    connection.Insert(new DataInfo());
            }
        }

        /// <summary>
        /// Loads the whole table of T into memory.
        /// </summary>
        public Task<List<T>> GetEntities<T>() where T : new() => database.Table<T>().ToListAsync();

        /// <summary>
        /// Returns a query that has not run yet, so callers can add Where before ToListAsync.
        /// </summary>
        public AsyncTableQuery<T> GetQueryable<T>() where T : new() => database.Table<T>();

        /// <summary>
        /// The audio item with its picture; null when it is unknown.
        /// </summary>
        public async Task<ImpulsMediaAudio> GetImpulsAudioWithChildren(string id)
        {
            // FindAsync gives null for an unknown id; the ?. below then skips the picture lookup,
            // and null is returned.
            var audio = await database.FindAsync<ImpulsMediaAudio>(id);
            if (audio?.FK_Picture != null)
                audio.Picture = await database.FindAsync<ImpulsMediaPicture>(audio.FK_Picture);
            return audio;
        }

        public Task<ImpulsMediaVideo> GetImpulsVideo(string id) => database.FindAsync<ImpulsMediaVideo>(id);

        public Task<ImpulsWebview> GetWebViewByID(ImpulsWebViewId id) => database.FindAsync<ImpulsWebview>(id);

        /// <summary>
        /// True once a full synchronisation has been stored.
        /// </summary>
        public bool IsDBInitialized() => Info().Initialized;

        /// <summary>
        /// Null until the first synchronisation stores a version, so the first version comparison
        /// always finds a difference.
        /// </summary>
        public string GetDataVersion() => Info().DataVersion;

        public int GetAppStarts() => Info().AppStarts;

        /// <summary>
        /// Increments inside SQL, so no read of the row is needed first.
        /// </summary>
        public Task IncrementAppStarts() => database.ExecuteAsync("UPDATE DataInfo SET AppStarts = AppStarts + 1 WHERE Id = ?", 0);

        /// <summary>
        /// Replaces the whole content by the server's lists in one transaction. Details of objects
        /// are dropped with it; they are loaded again on demand.
        /// </summary>
        public Task StoreSynchronizationAsync(string dataVersion, List<ImpulsObject> objects, List<ImpulsTour> tours,
            List<ImpulsWebview> webviews, List<ImpulsMediaAudio> audios)
        {
            // All steps run on one connection in one transaction: if any step throws, everything
            // rolls back and the previous content and data version remain.
            return database.RunInTransactionAsync(connection =>
            {
                // Object pictures, references and videos are cleared too, so every object's stored
                // details are gone after a synchronisation.
                connection.DeleteAll<ImpulsObject>();
                connection.DeleteAll<ImpulsMediaPicture>();
                connection.DeleteAll<ImpulsReference>();
                connection.DeleteAll<ImpulsMediaVideo>();
                connection.DeleteAll<ImpulsTour>();
                connection.DeleteAll<ImpulsTourStation>();
                connection.DeleteAll<ImpulsWebview>();
                connection.DeleteAll<ImpulsMediaAudio>();

                connection.InsertAll(objects);
                connection.InsertAll(tours);
                // Stations are stored in their own table and linked by FK_Tour, which is set here
                // from the parent tour; a tour whose Stations is null gets no station rows.
                foreach (var tour in tours)
                {
                    foreach (var station in tour.Stations ?? new List<ImpulsTourStation>())
                    {
                        station.FK_Tour = tour.Id;
                        connection.Insert(station);
                    }
                }
                connection.InsertAll(webviews);
                foreach (var audio in audios)
                {
                    // Audio pictures share the picture table. With InsertOrReplace, two audios
                    // that use picture id "p1" leave one row.
                    if (audio.Picture != null)
                    {
                        audio.FK_Picture = audio.Picture.Id;
                        connection.InsertOrReplace(audio.Picture);
                    }
                    // A plain Insert: a duplicate audio id in the list makes the whole transaction
                    // fail.
                    connection.Insert(audio);
                }
                // Set last, inside the transaction, so the flag and the version appear only
                // together with the complete content.
                connection.Execute("UPDATE DataInfo SET Initialized = ?, DataVersion = ? WHERE Id = ?", true, dataVersion, 0);
            });
        }

        /// <summary>
        /// Stores an object with its pictures, references and videos, in place of what was stored.
        /// </summary>
        public Task SaveObjectDetailsAsync(ImpulsObject impulsObject)
        {
            // Deletes the rows that carry this object's FK_Object first, so details the server no
            // longer lists do not remain.
            return database.RunInTransactionAsync(connection =>
            {
                connection.Execute("DELETE FROM ImpulsMediaPicture WHERE FK_Object = ?", impulsObject.Id);
                connection.Execute("DELETE FROM ImpulsReference WHERE FK_Object = ?", impulsObject.Id);
                connection.Execute("DELETE FROM ImpulsMediaVideo WHERE FK_Object = ?", impulsObject.Id);
                // Images, References and Videos must not be null here; GetObjectSmartly replaces
                // null lists with empty ones before it calls this method.
                foreach (var picture in impulsObject.Images)
                {
                    picture.FK_Object = impulsObject.Id;
                    // InsertOrReplace: a picture id that is already stored is overwritten and now
                    // carries this FK_Object.
                    connection.InsertOrReplace(picture);
                }
                foreach (var reference in impulsObject.References)
                {
                    reference.FK_Object = impulsObject.Id;
                    if (reference.Picture != null)
                    {
                        // Reference pictures are linked through the reference's FK_Picture; no
                        // FK_Object is set on them here.
                        reference.FK_Picture = reference.Picture.Id;
                        connection.InsertOrReplace(reference.Picture);
                    }
                    connection.Insert(reference);
                }
                foreach (var video in impulsObject.Videos)
                {
                    video.FK_Object = impulsObject.Id;
                    connection.InsertOrReplace(video);
                }
                // Set before the row is written, so the stored row marks the details as present
                // for GetObjectSmartly and AreAllObjectsDetailed.
                impulsObject.HasDetails = true;
                connection.InsertOrReplace(impulsObject);
            });
        }

        /// <summary>
        /// The stored object with its pictures, references and videos; null when it is unknown.
        /// </summary>
        public async Task<ImpulsObject> GetObjectWithDetailsAsync(string id)
        {
            // For an unknown id, null is returned and no detail queries run.
            var impulsObject = await database.FindAsync<ImpulsObject>(id);
            if (impulsObject == null)
                return null;
            impulsObject.Images = await database.Table<ImpulsMediaPicture>().Where(p => p.FK_Object == id).ToListAsync();
            impulsObject.Videos = await database.Table<ImpulsMediaVideo>().Where(v => v.FK_Object == id).ToListAsync();
            impulsObject.References = await database.Table<ImpulsReference>().Where(r => r.FK_Object == id).ToListAsync();
            // Each reference that has an FK_Picture costs one extra lookup; if the picture row is
            // missing, Picture stays null.
            foreach (var reference in impulsObject.References.Where(r => r.FK_Picture != null))
                reference.Picture = await database.FindAsync<ImpulsMediaPicture>(reference.FK_Picture);
            return impulsObject;
        }

        /// <summary>
        /// True when the details of every object are stored.
        /// </summary>
        public bool AreAllObjectsDetailed()
        {
            // Counts the objects without details. For example, 3 objects with 1 undetailed gives a
            // count of 1, so false. With no objects at all the count is 0, so true.
            var connection = database.GetConnection();
            using (connection.Lock())
                return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM ImpulsObject WHERE HasDetails = ?", false) == 0;
        }

        /// <summary>
        /// Reads row 0 again on each call, so callers see the latest committed values; it depends
        /// on the row seeded by the constructor.
        /// </summary>
        DataInfo Info()
        {
            var connection = database.GetConnection();
            using (connection.Lock())
                return connection.Find<DataInfo>(0);
        }
    }
}
