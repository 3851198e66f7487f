/*
 * Backs a data-management screen whose six commands download or delete cached images, audio and
 * video, and whose dialog properties report each run. Every command sets IsCommandRunning first,
 * which makes all six CanExecute checks false. Each clears it last in its finally block, after
 * RefreshButtonTitles has recomputed the percentages shown on the three load buttons. Image and
 * video downloads first sync objects when not all are cached, then stream byte counts through a
 * Progress<int> into UpdateProgress, and the three loads share one CancellationTokenSource that
 * Cancel trips. Each run, whether it succeeds, is cancelled or fails, leaves its result in the
 * dialog for two seconds before hiding it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LanroTec.Misc;
using LanroTec.Services;
using Xamarin.Forms;

namespace LanroTec.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Plain label until RefreshButtonTitles replaces it with a percentage and a size.
        /// </summary>
        private string _loadingObjectsAndImagesButtonText = "Laden";
        private string _loadingAudiosButtonText = "Laden";
        private string _loadingVideosButtonText = "Laden";
        /// <summary>
        /// Gates every command through its CanExecute lambda; write it only through the property so
        /// the commands are notified.
        /// </summary>
        private bool _isCommandRunning;
        private bool _loadingDialogVisible;
        private string _dialogTitleText;
        private string _dialogInfoText;
        private string _dialogProgressText;
        private double _progress;

        /// <summary>
        /// Resolved once in the constructor and shared by all six commands and the title refresh.
        /// </summary>
        private ObjectSynchronizationService synchronizationService;
        private CachingMediaService cachingMediaService;

        public IAsyncCommand LoadObjectsCommand { get; private set; }
        public IAsyncCommand LoadAudioCommand { get; private set; }
        public IAsyncCommand LoadVideoCommand { get; private set; }

        public IAsyncCommand DeleteObjectsCommand { get; private set; }
        public IAsyncCommand DeleteAudioCommand { get; private set; }
        public IAsyncCommand DeleteVideoCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// The setter calls RaiseCanExecuteChanged on all six commands, so it must not run before
        /// the constructor has assigned them; the constructor only reads the flag, through the
        /// lambdas.
        /// </summary>
        public bool IsCommandRunning
        {
            get { return _isCommandRunning; }
            // Every command is told to re-query CanExecute, so all six buttons follow the flag.
            set
            {
                SetProperty(ref _isCommandRunning, value);
                LoadObjectsCommand.RaiseCanExecuteChanged();
                LoadAudioCommand.RaiseCanExecuteChanged();
                LoadVideoCommand.RaiseCanExecuteChanged();
                DeleteObjectsCommand.RaiseCanExecuteChanged();
                DeleteAudioCommand.RaiseCanExecuteChanged();
                DeleteVideoCommand.RaiseCanExecuteChanged();
            }
        }

        public bool LoadingDialogVisible
        {
            get { return _loadingDialogVisible; }
            set { SetProperty(ref _loadingDialogVisible, value); }
        }

        public string DialogTitleText
        {
            get { return _dialogTitleText; }
            set { SetProperty(ref _dialogTitleText, value); }
        }

        public string DialogInfoText
        {
            get { return _dialogInfoText; }
            set { SetProperty(ref _dialogInfoText, value); }
        }

        public string DialogProgressText
        {
            get { return _dialogProgressText; }
            set { SetProperty(ref _dialogProgressText, value); }
        }

        public double Progress
        {
            get { return _progress; }
            set { SetProperty(ref _progress, value); }
        }

        public string LoadingObjectsAndImagesButtonText
        {
            get { return _loadingObjectsAndImagesButtonText; }
            set { SetProperty(ref _loadingObjectsAndImagesButtonText, value); }
        }

        public string LoadingAudiosButtonText
        {
            get { return _loadingAudiosButtonText; }
            set { SetProperty(ref _loadingAudiosButtonText, value); }
        }

        public string LoadingVideosButtonText
        {
            get { return _loadingVideosButtonText; }
            set { SetProperty(ref _loadingVideosButtonText, value); }
        }

        /// <summary>
        /// Recreated at the start of each load command and disposed in its finally block without
        /// being cleared, so between runs it holds a disposed source, and before the first load it
        /// is null; the delete commands never use it.
        /// </summary>
        private CancellationTokenSource CancelDownloadTokenSource { get; set; }

        public SettingsViewModel()
        {
            Title = "Datenmanagement";

            synchronizationService = DependencyService.Get<ObjectSynchronizationService>();
            cachingMediaService = DependencyService.Get<CachingMediaService>();

            // Each CanExecute lambda reads the flag live, so raising CanExecuteChanged is all it
            // takes to disable or enable a button.
            LoadObjectsCommand = new AsyncCommand(LoadObjectsAsync, () => !IsCommandRunning);
            LoadAudioCommand = new AsyncCommand(LoadAudioAsync, () => !IsCommandRunning);
            LoadVideoCommand = new AsyncCommand(LoadVideoAsync, () => !IsCommandRunning);
            DeleteObjectsCommand = new AsyncCommand(DeleteObjects, () => !IsCommandRunning);
            DeleteAudioCommand = new AsyncCommand(DeleteAudioAsync, () => !IsCommandRunning);
            DeleteVideoCommand = new AsyncCommand(DeleteVideoAsync, () => !IsCommandRunning);
            // Cancel is a plain Command with no CanExecute, so it stays usable while
            // IsCommandRunning is true.
            CancelCommand = new Command(Cancel);

            // Button titles fill in after construction, on the main thread that shows them; an
            // exception from the size queries is raised there.
            Device.BeginInvokeOnMainThread(async () => await RefreshButtonTitles());
        }

        /// <summary>
        /// Recomputes the three load-button labels from downloaded and total sizes. The image and
        /// video labels show a percentage only once all objects are cached, while the audio label
        /// always does. Sizes are divided twice by 1024 before the percentage is taken, so whole
        /// megabytes feed it.
        /// </summary>
        private async Task RefreshButtonTitles()
        {
            var allObjectsCached = synchronizationService.IsAllObjectsCached();
            long downloaded;
            long downloadedMbs;

            if (allObjectsCached)
            {
                downloaded = await cachingMediaService.GetSizeOfAllDownloadedImagesAsync();
                downloadedMbs = downloaded / 1024 / 1024;
                var totalImages = await cachingMediaService.GetSizeOfAllImagesAsync();
                var totalImagesMbs = totalImages / 1024 / 1024;
                // Computed in double; a total under 1 MB makes totalImagesMbs 0 and shows 0 percent.
                // Example: 45 of 120 MB gives 37.5.
                var percentLoaded = totalImagesMbs > 0 ? (100.0 / totalImagesMbs) * downloadedMbs : 0;
                LoadingObjectsAndImagesButtonText = $"Laden ({percentLoaded:0.0}% von {totalImagesMbs}MB)";
            }
            else
            {
                LoadingObjectsAndImagesButtonText = $"Laden";
            }

            // Audio is not gated on allObjectsCached. Example: 2,000,000 downloaded of 4,194,304
            // total bytes become 1 of 4 MB and show 25.0%.
            downloaded = await cachingMediaService.GetSizeOfAllDownloadedAudiosAsync();
            downloadedMbs = downloaded / 1024 / 1024;
            var totalAudios = await cachingMediaService.GetSizeOfAllAudiosAsync();
            var totalAudiosMbs = totalAudios / 1024 / 1024;
            var percentLoadedAudios = totalAudiosMbs > 0 ? (100.0 / totalAudiosMbs) * downloadedMbs : 0;
            LoadingAudiosButtonText = $"Laden ({percentLoadedAudios:0.0}% von {totalAudiosMbs}MB)";

            // Reuses the allObjectsCached value read at the start, so a sync that finishes during
            // the awaits above only shows on the next refresh.
            if (allObjectsCached)
            {
                downloaded = await cachingMediaService.GetSizeOfAllDownloadedVideosAsync();
                downloadedMbs = downloaded / 1024 / 1024;
                var totalVideos = await cachingMediaService.GetSizeOfAllVideosAsync();
                var totalVideosMbs = totalVideos / 1024 / 1024;
                var percentLoadedVideos = totalVideosMbs > 0 ? (100.0 / totalVideosMbs) * downloadedMbs : 0;
                LoadingVideosButtonText = $"Laden ({percentLoadedVideos:0.0}% von {totalVideosMbs}MB)";
            }
            else
            {
                LoadingVideosButtonText = $"Laden";
            }
        }

        /// <summary>
        /// Only trips the token; the running download observes it and ends in its
        /// OperationCanceledException branch. After a load's finally block has disposed the source,
        /// Cancel throws ObjectDisposedException, which is swallowed here; before any load, the
        /// null-conditional makes it a no-op.
        /// </summary>
        private void Cancel()
        {
            try
            {
                CancelDownloadTokenSource?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Each report adds loadedBytes * percentPerByte percent; the clamp absorbs
        /// overshoot when more bytes arrive than were counted as missing.
        /// </summary>
        private void UpdateProgress(int loadedBytes, double percentPerByte, long total)
        {
            // Example: with 3,000,000 missing bytes percentPerByte is about 0.0000333, so a report
            // of 65,536 bytes adds about 2.18.
            Progress += loadedBytes * percentPerByte;
            if (Progress > 100)
            {
                Progress = 100;
            }

            // total is already in megabytes, computed by the caller from the missing bytes only,
            // not from the whole library.
            DialogProgressText = $"{Progress:0.0}% von {total}MB geladen";
        }

        /// <summary>
        /// Syncs object data when not all objects are cached, then downloads only the images still
        /// missing. Progress is measured against that remaining size, so the bar starts at 0 even
        /// when a download resumes.
        /// </summary>
        private async Task LoadObjectsAsync()
        {
            // Created before the try so the finally block can dispose it on every path.
            CancelDownloadTokenSource = new CancellationTokenSource();

            try
            {
                IsCommandRunning = true;

                // Reset because UpdateProgress only ever adds to Progress.
                Progress = 0;
                DialogTitleText = $"Daten werden geladen";
                DialogInfoText = $"Personen, Kunstwerke und Sehenswürdigkeiten werden geladen. Je nach Geschwindigkeit der Internetverbindung kann dieser Vorgang bis zu einigen Minuten dauern.";
                DialogProgressText = $"Download wird vorbereitet...";
                LoadingDialogVisible = true;

                if (!synchronizationService.IsAllObjectsCached())
                {
                    await synchronizationService.SyncAllObjects();
                }

                DialogInfoText = $"Personen, Kunstwerke und Sehenswürdigkeiten werden geladen. Der Downloadvorgang kann jederzeit abgebrochen und ohne Verluste wieder aufgenommen werden.";
                DialogProgressText = $"laden...";

                var notDownloadedBytes = await cachingMediaService.GetSizeOfAllNotDownloadedImagesAsync();
                // percentPerByte turns each reported byte count into percentage points, so the bar
                // reaches 100 once exactly the missing bytes have been reported.
                var percentPerByte = 100.0 / notDownloadedBytes;

                var totalMb = notDownloadedBytes / 1024 / 1024;

                // Progress<int> invokes its callback through the synchronization context captured
                // at construction, so UpdateProgress runs on the thread that started the command,
                // not on the download's thread.
                var progress = new Progress<int>(bytes =>
                {
                    UpdateProgress(bytes, percentPerByte, totalMb);
                });

                await cachingMediaService.DownloadAllNotCachedImagesAsync(progress, CancelDownloadTokenSource.Token);

                DialogInfoText = $"Download abgeschlossen";
                DialogProgressText = $"erfolgreich";
            }
            catch (OperationCanceledException)
            {
                // Cancellation arrives through the token passed to the download; this catch must
                // come before the general one because OperationCanceledException is itself an
                // Exception.
                DialogTitleText = $"Download abgebrochen";
                DialogInfoText = $"";
                DialogProgressText = $"wird abgebrochen...";
            }
            catch (Exception)
            {
                // Any other failure, including one from SyncAllObjects or the size query, ends
                // here with a generic retry message; the exception itself is not kept.
                DialogTitleText = $"Download fehlgeschlagen";
                DialogInfoText = $"Die Daten konnten nicht geladen werden, bitte versuchen Sie es später erneut.";
                DialogProgressText = $"";
            }
            finally
            {
                // Disposed on every path; the property keeps the disposed instance, which is why
                // Cancel catches ObjectDisposedException.
                CancelDownloadTokenSource?.Dispose();

                // Keeps the final status readable for two seconds. IsCommandRunning is cleared
                // only after the titles are refreshed, so no command can start while sizes are
                // still being recomputed.
                await Task.Delay(2000);
                LoadingDialogVisible = false;
                await RefreshButtonTitles();
                IsCommandRunning = false;
            }
        }

        /// <summary>
        /// Empties the image and thumbnail folders synchronously; unlike the loads, it has no
        /// cancellation and no progress.
        /// </summary>
        private async Task DeleteObjects()
        {
            try
            {
                IsCommandRunning = true;
                DialogTitleText = $"Daten werden gelöscht";
                DialogInfoText = $"";
                DialogProgressText = $"";
                LoadingDialogVisible = true;

                cachingMediaService.EmptyImageFolder();
                cachingMediaService.EmptyThumbnailFolder();
                // Set only once both folders are empty; a failure shows its own text.
                DialogProgressText = $"Alle Daten gelöscht";
            }
            catch (Exception)
            {
                DialogProgressText = $"Die Daten konnten nicht gelöscht werden";
            }
            finally
            {
                // Titles are refreshed before the two-second pause here, so the load button's
                // label already shows the emptied folders while the dialog is still open.
                await RefreshButtonTitles();
                await Task.Delay(2000);
                LoadingDialogVisible = false;
                IsCommandRunning = false;
            }
        }

        /// <summary>
        /// Unlike the image and video loads, this never syncs object data first; it downloads only
        /// the missing audio.
        /// </summary>
        private async Task LoadAudioAsync()
        {
            CancelDownloadTokenSource = new CancellationTokenSource();

            try
            {
                IsCommandRunning = true;

                Progress = 0;
                DialogTitleText = $"Daten werden geladen";
                DialogInfoText = $"Audiodateien werden geladen. Der Downloadvorgang kann jederzeit abgebrochen und ohne Verluste wieder aufgenommen werden.";
                DialogProgressText = $"laden...";
                LoadingDialogVisible = true;

                var notDownloadedBytes = await cachingMediaService.GetSizeOfAllNotDownloadedAudiosAsync();
                var percentPerByte = 100.0 / notDownloadedBytes;

                var totalMb = notDownloadedBytes / 1024 / 1024;

                var progress = new Progress<int>(bytes =>
                {
                    UpdateProgress(bytes, percentPerByte, totalMb);
                });

                await cachingMediaService.DownloadAllNotCachedAudiosAsync(progress, CancelDownloadTokenSource.Token);

                DialogInfoText = $"Download abgeschlossen";
                DialogProgressText = $"erfolgreich";
            }
            catch (OperationCanceledException)
            {
                DialogTitleText = $"Download abgebrochen";
                DialogInfoText = $"";
                DialogProgressText = $"wird abgebrochen...";
            }
            catch (Exception)
            {
                DialogTitleText = $"Download fehlgeschlagen";
                DialogInfoText = $"Die Daten konnten nicht geladen werden, bitte versuchen Sie es später erneut.";
                DialogProgressText = $"";
            }
            finally
            {
                CancelDownloadTokenSource?.Dispose();

                await Task.Delay(2000);
                LoadingDialogVisible = false;
                await RefreshButtonTitles();
                IsCommandRunning = false;
            }
        }

        /// <summary>
        /// Same sequence as DeleteObjects, for the audio folder only.
        /// </summary>
        private async Task DeleteAudioAsync()
        {
            try
            {
                IsCommandRunning = true;
                DialogTitleText = $"Audiodaten werden gelöscht";
                DialogInfoText = $"";
                DialogProgressText = $"";
                LoadingDialogVisible = true;

                cachingMediaService.EmptyAudioFolder();
                DialogProgressText = $"Alle Audiodaten gelöscht";
            }
            catch (Exception)
            {
                DialogProgressText = $"Die Audiodaten konnten nicht gelöscht werden";
            }
            finally
            {
                await RefreshButtonTitles();
                await Task.Delay(2000);
                LoadingDialogVisible = false;
                IsCommandRunning = false;
            }
        }

        /// <summary>
        /// Follows LoadObjectsAsync step for step, including the object sync, but measures and
        /// downloads the missing videos.
        /// </summary>
        private async Task LoadVideoAsync()
        {
            CancelDownloadTokenSource = new CancellationTokenSource();

            try
            {
                IsCommandRunning = true;

                Progress = 0;
                DialogTitleText = $"Daten werden geladen";
                DialogInfoText = $"Videodaten werden geladen. Je nach Geschwindigkeit der Internetverbindung kann dieser Vorgang bis zu einigen Minuten dauern.";
                DialogProgressText = $"Download wird vorbereitet...";
                LoadingDialogVisible = true;

                if (!synchronizationService.IsAllObjectsCached())
                {
                    await synchronizationService.SyncAllObjects();
                }


                DialogInfoText = $"Videodaten werden geladen. Der Downloadvorgang kann jederzeit abgebrochen und ohne Verluste wieder aufgenommen werden.";
                DialogProgressText = $"laden...";

                var notDownloadedBytes = await cachingMediaService.GetSizeOfAllNotDownloadedVideosAsync();
                var percentPerByte = 100.0 / notDownloadedBytes;

                var totalMb = notDownloadedBytes / 1024 / 1024;

                var progress = new Progress<int>(bytes =>
                {
                    UpdateProgress(bytes, percentPerByte, totalMb);
                });

                await cachingMediaService.DownloadAllNotCachedVideosAsync(progress, CancelDownloadTokenSource.Token);

                DialogInfoText = $"Download abgeschlossen";
                DialogProgressText = $"erfolgreich";
            }
            catch (OperationCanceledException)
            {
                DialogTitleText = $"Download abgebrochen";
                DialogInfoText = $"";
                DialogProgressText = $"wird abgebrochen...";
            }
            catch (Exception)
            {
                DialogTitleText = $"Download fehlgeschlagen";
                DialogInfoText = $"Die Daten konnten nicht geladen werden, bitte versuchen Sie es später erneut.";
                DialogProgressText = $"";
            }
            finally
            {
                CancelDownloadTokenSource?.Dispose();

                await Task.Delay(2000);
                LoadingDialogVisible = false;
                await RefreshButtonTitles();
                IsCommandRunning = false;
            }
        }

        /// <summary>
        /// Same sequence as DeleteAudioAsync, for the video folder.
        /// </summary>
        private async Task DeleteVideoAsync()
        {
            try
            {
                IsCommandRunning = true;
                DialogTitleText = $"Videos werden gelöscht";
                DialogInfoText = $"";
                DialogProgressText = $"";
                LoadingDialogVisible = true;

                cachingMediaService.EmptyVideoFolder();
                DialogProgressText = $"Alle Videos gelöscht";
            }
            catch (Exception)
            {
                DialogProgressText = $"Die Videos konnten nicht gelöscht werden";
            }
            finally
            {
                await RefreshButtonTitles();
                await Task.Delay(2000);
                LoadingDialogVisible = false;
                IsCommandRunning = false;
            }
        }

    }
}
