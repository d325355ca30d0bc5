/*
 * Makes sample packs available on disk as ExternalSamplePack objects. GetExternalSamplePack splits
 * the requested packs into those whose directory already exists and those still to fetch, and
 * answers at once if nothing is missing. Otherwise it runs DownloadSamplePack as a coroutine job
 * on the AsyncJobExecutor, which downloads each missing zip in turn, extracts it into the pack's
 * directory and appends the result to the shared list. After the loop it deletes pack directories
 * not in that list and reports through the callback. Progress text goes out through
 * InfoMessageChanged, and errors are logged and forwarded to the EventManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using JetBrains.Annotations;
using SamplerScripts.Async;
using SamplerScripts.Common;
using SamplerScripts.Event;
using SamplerScripts.Sample;
using UnityEngine;
using UnityEngine.Networking;

namespace SamplerScripts.AdditionalContent
{
    public class ExternalSamplePackDownloaderImpl : ExternalSamplePackDownloader
    {
        /// <summary>
        /// Progress is checked in quarter-second steps, so a request gets at most 36 polls before
        /// it counts as timed out.
        /// </summary>
        private const float WaitRequestTimeout = 9f; // seconds

        private readonly string _samplePackDirectoryPath;
        private readonly AsyncJobExecutor _asyncJobExecutor;
        private readonly EventManager _eventManager;

        public ExternalSamplePackDownloaderImpl(
            [NotNull] AsyncJobExecutor asyncJobExecutor,
            [NotNull] EventManager eventManager)
        {
            Precondition.CheckNotNull(asyncJobExecutor);
            Precondition.CheckNotNull(eventManager);

            _asyncJobExecutor = asyncJobExecutor;
            // Each pack lives in a subdirectory named by its Id, e.g. Id "42" gives
            // ".../SamplePack/42"; the trailing slash lets the Id be appended directly.
            _samplePackDirectoryPath = Application.persistentDataPath + "/SamplePack/";
            _eventManager = eventManager;
        }

        public event Action<string> InfoMessageChanged;

        public void GetExternalSamplePack(List<SamplePack> samplePacks,
            Action<bool, List<ExternalSamplePack>> callback)
        {
            var samplePackAlreadyOnDisk = new List<ExternalSamplePack>();
            var samplePackToDownload = new List<SamplePack>();

            var count = samplePacks.Count;
            for (var i = 0; i < count; i++)
            {
                var samplePack = samplePacks[i];
                var directoryPath = _samplePackDirectoryPath + samplePack.Id;

                // Only the directory's existence is checked, not its contents, so a pack whose
                // directory exists is treated as complete.
                if (Directory.Exists(directoryPath))
                {
                    samplePackAlreadyOnDisk.Add(GenerateExternalSamplePack(directoryPath, samplePack));
                }
                else
                {
                    samplePackToDownload.Add(samplePack);
                }
            }

            var everythingIsAlreadyOnDisk = samplePackToDownload.Count == 0;
            if (everythingIsAlreadyOnDisk)
            {
                callback?.Invoke(true, samplePackAlreadyOnDisk);
                return;
            }

            // On a normal finish the coroutine has already invoked callback itself, so this
            // handler only reports the false case. It passes the shared list, which by then also
            // holds any packs extracted before the job stopped.
            var downloadAsyncJob = new AsyncJob(
                DownloadSamplePack(samplePackToDownload, samplePackAlreadyOnDisk, callback),
                isNormallyFinished =>
                {
                    if (!isNormallyFinished)
                    {
                        callback?.Invoke(false, samplePackAlreadyOnDisk);
                    }
                });

            _asyncJobExecutor.Execute(downloadAsyncJob);
        }

        private IEnumerator DownloadSamplePack(List<SamplePack> samplePacksToDownload,
            List<ExternalSamplePack> samplePackAlreadyOnDisk,
            Action<bool, List<ExternalSamplePack>> callback)
        {
            var downloadSucceed = true;

            var numberOfPacksToDownload = samplePacksToDownload.Count;
            for (var i = 0; i < numberOfPacksToDownload; i++)
            {
                // The counter is 1-based for display: with three packs the messages read 1/3, 2/3
                // and 3/3.
                NotifyInfoMessageChanged("Loading additional content " + (i + 1) + "/" + numberOfPacksToDownload);
                var samplePack = samplePacksToDownload[i];
                var contentName = GetContentName(samplePack);
                var url = AdditionalContentEndPoint.GenerateUrl(
                    AdditionalContentEndPoint.ContentGroup.SamplePack,
                    "2",
                    contentName);

                // The request is sent without yielding on its operation; the loop below polls
                // isDone instead so it can give up after WaitRequestTimeout.
                var request = UnityWebRequest.Get(url);
                request.SendWebRequest();

                var waitRequestInstruction = new WaitForSeconds(0.25f);
                var waitRequestTime = 0f;

                while (!request.isDone && waitRequestTime < WaitRequestTimeout)
                {
                    yield return waitRequestInstruction;

                    waitRequestTime += 0.25f;
                }

                // A timed-out pack is skipped, not retried; the overall result becomes false, but
                // later packs are still downloaded.
                if (!request.isDone)
                {
                    LogError("Request timedout while downloading sample pack " + samplePack.Id);
                    downloadSucceed = false;

                    request.Dispose();
                    continue;
                }

                if (request.isNetworkError || request.isHttpError)
                {
                    LogError("Error while downloading sample pack " + samplePack.Id + " error: " + request.error);
                    downloadSucceed = false;
                    request.Dispose();
                    continue;
                }

                var samplePackPath = _samplePackDirectoryPath + samplePack.Id;
                // The whole archive body is held in memory and extracted synchronously within this
                // coroutine step.
                var extractionSucceed = ExtractAndSaveSamplePackArchive(request.downloadHandler.data, samplePackPath);
                request.Dispose();
                if (extractionSucceed)
                {
                    samplePackAlreadyOnDisk.Add(GenerateExternalSamplePack(samplePackPath, samplePack));
                }
                else
                {
                    downloadSucceed = false;
                }
            }

            // This step runs only on the download path, after every attempt. Directories of packs
            // that failed or were not requested in this call are deleted, while a failed
            // extraction has already removed its own directory.
            RemoveOldSamplePacks(samplePackAlreadyOnDisk);

            callback?.Invoke(downloadSucceed, samplePackAlreadyOnDisk);
        }

        /// <summary>
        /// Deletes every subdirectory of the pack root whose path is not exactly the root plus the
        /// Id of one given pack. Matching is by exact string, so it relies on
        /// Directory.GetDirectories returning paths built from the same root string.
        /// </summary>
        private void RemoveOldSamplePacks(List<ExternalSamplePack> externalSamplePacks)
        {
            if (!Directory.Exists(_samplePackDirectoryPath))
            {
                return;
            }

            var directories = Directory.GetDirectories(_samplePackDirectoryPath);
            var availableSamplePackDirectoryPath = new List<string>();
            foreach (var externalSamplePack in externalSamplePacks)
            {
                availableSamplePackDirectoryPath.Add(_samplePackDirectoryPath + externalSamplePack.Id);
            }

            foreach (var directory in directories)
            {
                var directoryIsNotaSamplePack = !availableSamplePackDirectoryPath.Contains(directory);
                var directoryAlreadyExist = Directory.Exists(directory);

                if (directoryIsNotaSamplePack && directoryAlreadyExist)
                {
                    Directory.Delete(directory, true);
                }
            }
        }

        /// <summary>
        /// Skips directory entries and streams each file through an 8 KB buffer. It returns false,
        /// after deleting the whole pack directory, if any entry would land outside that directory
        /// or if reading throws.
        /// </summary>
        private static bool ExtractAndSaveSamplePackArchive(byte[] samplePackData, string directoryPath)
        {
            Directory.CreateDirectory(directoryPath);

            var memoryStream = new MemoryStream(samplePackData);
            var zipInputStream = new ZipInputStream(memoryStream);
            ZipEntry content;
            try
            {
                // A corrupt or truncated archive throws from GetNextEntry as well as from Read.
                while ((content = zipInputStream.GetNextEntry()) != null)
                {
                    if (content.IsDirectory)
                    {
                        continue;
                    }

                    var fullFilePath = directoryPath + "/" + content.FileName;
                    // An entry name such as "../x" resolves outside the pack directory; in that
                    // case the whole pack is discarded rather than partially kept.
                    if (!IsInsideDirectory(directoryPath, fullFilePath))
                    {
                        Directory.Delete(directoryPath, true);
                        return false;
                    }

                    using (var fileStream = File.Create(fullFilePath))
                    {
                        var data = new byte[8192];
                        int count;
                        while ((count = zipInputStream.Read(data, 0, data.Length)) > 0)
                        {
                            fileStream.Write(data, 0, count);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Directory.Delete(directoryPath, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both paths are resolved to absolute form, and the base gets exactly one trailing
        /// separator, so ".../42b/file" does not pass as being inside ".../42".
        /// </summary>
        private static bool IsInsideDirectory(string directoryPath, string filePath)
        {
            var basePath = Path.GetFullPath(directoryPath)
                               .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                           + Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.Ordinal);
        }

        private void LogError(string message)
        {
            Debug.LogError(message);
            // The message reaches both the Unity console and the event pipeline.
            _eventManager.SendSamplePackDownloaderError(message);
        }

        private void NotifyInfoMessageChanged(string infoMessage)
        {
            InfoMessageChanged?.Invoke(infoMessage);
        }

        /// <summary>
        /// The result points at absolute files inside the extracted directory: the preview gets
        /// ".mp3" appended and each sample ".opus", e.g. PreviewPath "preview" becomes
        /// ".../SamplePack/42/preview.mp3".
        /// </summary>
        private static ExternalSamplePack GenerateExternalSamplePack(string samplePackPath, SamplePack samplePack)
        {
            var previewFilePath = samplePackPath + "/" + samplePack.PreviewPath + ".mp3";
            var externalSamples = new List<Sample.Sample>();
            foreach (var sample in samplePack.Samples)
            {
                externalSamples.Add(GenerateExternalSample(samplePackPath, sample));
            }

            return new ExternalSamplePack(
                samplePack.Id,
                samplePack.Type,
                samplePack.Title,
                samplePack.Genre,
                previewFilePath,
                samplePack.PreviewDurationInSeconds,
                externalSamples);
        }

        private static ExternalSample GenerateExternalSample(string samplePackPath, Sample.Sample sample)
        {
            var filePath = samplePackPath + "/" + sample.FilePath + ".opus";
            return new ExternalSample(
                sample.Id,
                sample.Group,
                filePath,
                sample.Position,
                sample.Duration,
                sample.ShouldStopOtherSampleWithinSameGroup);
        }

        /// <summary>
        /// Archive name requested from the content endpoint, e.g. Id "42" gives "42-opus.zip".
        /// </summary>
        private static string GetContentName(SamplePack samplePack)
        {
            return samplePack.Id + "-opus.zip";
        }
    }
}
