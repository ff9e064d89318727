/*
 * Queues conversion jobs and runs them on a worker thread. AddVideoFile turns each source into a
 * converter job and stores it as XML with its target path. Run hands the whole queue to a
 * background thread, which converts the jobs one after another through the single oConverter. The
 * worker sets sCurrentTarget before each job, and the progress handler reads it. The bAbort flag
 * is shared with Abort. Files added while a run is going wait for the next Run.
 */
namespace Ralbevel.Util
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using HDX4MediaConverter2;

    #region Events

    public delegate void MediaConverterProgressEventHandler(object sender, MediaConverterProgressEventArgs e);
    public delegate void MediaConverterStopEventHandler(object sender, MediaConverterStopEventArgs e);
    public delegate void MediaConverterErrorEventHandler(object sender, MediaConverterErrorEventArgs e);

    public class MediaConverterProgressEventArgs : EventArgs
    {
        public MediaConverterProgressEventArgs(int iProgress, string sOutputFile)
        {
            Progress = iProgress;
            OutputFile = sOutputFile;
        }

        /// <summary>0 to 1000.</summary>
        public int Progress { get; private set; }

        /// <summary>The full path of the target.</summary>
        public string OutputFile { get; private set; }
    }

    public class MediaConverterStopEventArgs : EventArgs
    {
    }

    public class MediaConverterErrorEventArgs : EventArgs
    {
        public MediaConverterErrorEventArgs(int iErrorCode, string sErrorText)
        {
            ErrorCode = iErrorCode;
            ErrorText = sErrorText;
        }

        public int ErrorCode { get; private set; }

        public string ErrorText { get; private set; }
    }

    #endregion Events

    /// <summary>
    /// Converts video files with the HD-X converter. Its events come from the converting thread.
    /// </summary>
    public class MediaConverter
    {
        #region Variables

        /// <summary>
        /// One converter serves every run. The constructor subscribes its progress handler once,
        /// and Abort stops whatever job it is converting.
        /// </summary>
        private HDX4MediaConverter2Impl oConverter;

        /// <summary>
        /// Added files as target path and job XML, until Run takes them.
        /// </summary>
        private List<KeyValuePair<string, string>> lFiles = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// The worker writes this before each Convert call, so the progress events name the file
        /// that is being converted right now.
        /// </summary>
        private string sCurrentTarget;

        /// <summary>
        /// This is volatile because Abort writes it on the caller's thread while the worker reads
        /// it between jobs and after each Convert.
        /// </summary>
        private volatile bool bAbort;

        #endregion Variables

        public event MediaConverterProgressEventHandler OnMediaConverterProgress;
        public event MediaConverterStopEventHandler OnMediaConverterStop;
        public event MediaConverterErrorEventHandler OnMediaConverterError;

        /// <summary>
        /// Creates the HD-X converter; throws when it is missing.
        /// </summary>
        public MediaConverter()
        {
            oConverter = new HDX4MediaConverter2Impl();
            // The converter's permille value is passed on unchanged together with the current
            // target. The event is raised on the thread that the converter reports from.
            oConverter.OnProgress += delegate (int iPermille)
            {
                if (OnMediaConverterProgress != null)
                    OnMediaConverterProgress(this, new MediaConverterProgressEventArgs(iPermille, sCurrentTarget));
            };
        }

        #region Public Methods

        /// <summary>
        /// Adds a file for the next Run. The target is the folder joined with name + "." +
        /// extension, with a number added to the name when that file exists. Cut start and stop
        /// are in seconds, a stop of 0 runs to the end; the angle is 0, 90, 180 or 270.
        /// </summary>
        public void AddVideoFile(string sSourceFile, string sTargetName, string sTargetFolder, string sExtension, string sProfile,
                                 double dCutStart, double dCutStop, bool bAutoCorrect, int iQuality, bool bAutoColor, int iAngle,
                                 bool bOption1, int iOption2, bool bOption3, int iOption4, int iOption5, int iOption6, bool bOption7)
        {
            // The loop tries numbered names until it finds one that does not exist yet. Example:
            // if out\clip.mp4 and out\clip_1.mp4 exist, the target becomes out\clip_2.mp4. Only
            // files on disk are checked here.
            string sTarget = Path.Combine(sTargetFolder, sTargetName + "." + sExtension);
            for (int iNumber = 1; File.Exists(sTarget); iNumber++)
                sTarget = Path.Combine(sTargetFolder, sTargetName + "_" + iNumber + "." + sExtension);

            CHDX4MediaConverterJob2Impl job = new CHDX4MediaConverterJob2Impl();
            job.CreateFileJob(sSourceFile);
            job.LoadProfile(sProfile);
            job.SetTargetFileName(sTarget);
            // A stop of 0 or less is passed as -1. Example: a cut from 5 to 0 becomes
            // SelectPart(5, -1).
            job.SelectPart(dCutStart, dCutStop > 0 ? dCutStop : -1);

            IHDX4MediaConverterProcessorManager procManager = new HDX4MediaConverterProcessorManagerClass();
            IHDX4MediaConverterProcessorJob videoProcessor;
            procManager.CreateProcessor(EBEProcessingStreamType.Video, out videoProcessor);

            IHDX4MediaConverterFilter enhanceFilter;
            procManager.CreateFilter(EBEProcessingFilterType.HDX4MCFVideoEnhancer, out enhanceFilter);
            IHDX4MediaConverterFiltersSettingsZones pZonesCollection;
            enhanceFilter.GetSettingsZones(out pZonesCollection);
            IHDX4MediaConverterFiltersSettings pZone;
            pZonesCollection.AddZone(0, 0, out pZone);
            IHDX4MCFVideoEnhancerSettings pEnhanceSettings = (IHDX4MCFVideoEnhancerSettings)pZone;
            pEnhanceSettings.SetAutoColorBalance(bAutoColor);
            // The enhancer filter is always added. With bAutoCorrect off its strength is 0, so
            // auto color balance can still apply on its own.
            pEnhanceSettings.SetEnhancementStrength(bAutoCorrect ? (uint)iQuality : 0);
            videoProcessor.AddFilter(enhanceFilter);

            // An angle of 0 adds no rotation filter. Each sign of an angle maps to a mode, so -90
            // and 270 both give the 270 mode.
            if (iAngle != 0)
            {
                IHDX4MediaConverterFilter rotateFilter;
                procManager.CreateFilter(EBEProcessingFilterType.HDX4MCFVideoRotator, out rotateFilter);
                rotateFilter.GetSettingsZones(out pZonesCollection);
                pZonesCollection.AddZone(0, 0, out pZone);
                IHDX4MCFVideoRotarorSettings pRotationSettings = (IHDX4MCFVideoRotarorSettings)pZone;
                // the same angle to mode mapping as controlMiniPlayer
                if ((iAngle == 90) || (iAngle == -270))
                    pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode90, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);
                if ((iAngle == -90) || (iAngle == 270))
                    pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode270, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);
                if ((iAngle == -180) || (iAngle == 180))
                    pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode180, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);
                videoProcessor.AddFilter(rotateFilter);
            }

            job.AddVideoStream(0, EBEStreamIDType.EBEStreamIDTypeAuto, EBEStreamEditingMode.EBEStreamEditingModeKeep, videoProcessor);

            string sJobXml;
            // The job is stored as XML, so the queue holds only strings and the job object is not
            // kept.
            job.Get(out sJobXml);
            lFiles.Add(new KeyValuePair<string, string>(sTarget, sJobXml));
        }

        /// <summary>
        /// Converts the added files on another thread and returns at once. A failed file raises
        /// Error; Stop follows when all are done or Abort ended them.
        /// </summary>
        public void Run()
        {
            // The worker gets the current list, and the field gets a new empty one. Later calls to
            // AddVideoFile therefore never change the list that is being iterated.
            List<KeyValuePair<string, string>> lRunFiles = lFiles;
            lFiles = new List<KeyValuePair<string, string>>();
            // Clearing the flag stops an earlier Abort from cancelling this run.
            bAbort = false;

            Thread convertThread = new Thread(delegate ()
            {
                foreach (KeyValuePair<string, string> kvFile in lRunFiles)
                {
                    // The flag is checked before each file, so Abort skips all jobs that have not
                    // started.
                    if (bAbort)
                        break;
                    sCurrentTarget = kvFile.Key;
                    string sError;
                    int iResult = oConverter.Convert(kvFile.Value, out sError);
                    // A nonzero result that comes after Abort is not reported as an error.
                    if (iResult != 0 && !bAbort && OnMediaConverterError != null)
                        OnMediaConverterError(this, new MediaConverterErrorEventArgs(iResult, sError));
                }
                // Stop is raised once per Run on the worker thread, also after an abort or when
                // the queue was empty.
                if (OnMediaConverterStop != null)
                    OnMediaConverterStop(this, new MediaConverterStopEventArgs());
            });
            // As a background thread it does not keep the process alive when the program exits.
            convertThread.IsBackground = true;
            convertThread.Start();
        }

        /// <summary>
        /// Ends the running conversion; Stop follows.
        /// </summary>
        public void Abort()
        {
            // The flag is set before the converter is stopped. When Convert returns, the worker
            // already sees it, so it reports no error and starts no further file.
            bAbort = true;
            oConverter.Abort();
        }

        #endregion Public Methods
    }
}
