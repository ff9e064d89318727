// Stand-in for the HD-X media converter COM component (HDX4MediaConverter2), which can't be had here.
// It keeps the job API that the program calls, writing the job as XML, and HDX4MediaConverter2Impl
// hands a job on to ffmpeg (Debian's package; on Windows, ffmpeg on PATH). The enhancer is the
// HD-X engine's own algorithm: its settings stay in the job and are not imitated.
namespace HDX4MediaConverter2
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using HDX4MediaRevealLib;

    #region Enums

    public enum EBEProcessingStreamType { Video }

    public enum EBEProcessingFilterType { HDX4MCFVideoEnhancer, HDX4MCFVideoRotator }

    public enum EBEPFRotationMode { EBEPFRotationMode90, EBEPFRotationMode180, EBEPFRotationMode270 }

    public enum EBEPFRotationPlacingMode { EBEPFRotationPlacingModeStretch }

    public enum EBEStreamIDType { EBEStreamIDTypeAuto }

    public enum EBEStreamEditingMode { EBEStreamEditingModeKeep }

    #endregion Enums

    #region Interfaces

    public interface IHDX4MediaConverterFiltersSettings
    {
        void GetID(out EBEProcessingFilterType eType);
    }

    public interface IHDX4MCFVideoEnhancerSettings
    {
        void SetAutoColorBalance(bool bAutoColor);
        void SetEnhancementStrength(uint iStrength);
    }

    public interface IHDX4MCFVideoRotarorSettings
    {
        void SetRotationMode(EBEPFRotationMode eMode, EBEPFRotationPlacingMode ePlacing);
    }

    public interface IHDX4MediaConverterFiltersSettingsZones
    {
        void AddZone(int iStart, int iStop, out IHDX4MediaConverterFiltersSettings pZone);
    }

    public interface IHDX4MediaConverterFilter
    {
        void GetDescription(out string sName, out string sDescription, out EBEProcessingFilterType eType);
        void GetSettingsZones(out IHDX4MediaConverterFiltersSettingsZones pZones);
    }

    public interface IHDX4MediaConverterProcessorJob
    {
        void AddFilter(IHDX4MediaConverterFilter pFilter);
    }

    public interface IHDX4MediaConverterProcessorManager
    {
        void CreateProcessor(EBEProcessingStreamType eType, out IHDX4MediaConverterProcessorJob pProcessor);
        void CreateFilter(EBEProcessingFilterType eType, out IHDX4MediaConverterFilter pFilter);
    }

    #endregion Interfaces

    #region Job

    /// <summary>
    /// A zone of a filter; its settings are written into the job as attributes.
    /// </summary>
    internal class FilterZone : IHDX4MediaConverterFiltersSettings, IHDX4MCFVideoEnhancerSettings, IHDX4MCFVideoRotarorSettings
    {
        internal readonly XElement xZone;
        private readonly EBEProcessingFilterType eType;

        internal FilterZone(XElement xZone, EBEProcessingFilterType eType)
        {
            this.xZone = xZone;
            this.eType = eType;
        }

        public void GetID(out EBEProcessingFilterType eType)
        {
            eType = this.eType;
        }

        public void SetAutoColorBalance(bool bAutoColor)
        {
            xZone.SetAttributeValue("autoColor", bAutoColor);
        }

        public void SetEnhancementStrength(uint iStrength)
        {
            xZone.SetAttributeValue("strength", iStrength);
        }

        public void SetRotationMode(EBEPFRotationMode eMode, EBEPFRotationPlacingMode ePlacing)
        {
            xZone.SetAttributeValue("rotation", eMode);
            xZone.SetAttributeValue("placing", ePlacing);
        }
    }

    internal class Filter : IHDX4MediaConverterFilter, IHDX4MediaConverterFiltersSettingsZones
    {
        internal readonly XElement xFilter;
        private readonly EBEProcessingFilterType eType;

        internal Filter(EBEProcessingFilterType eType)
        {
            this.eType = eType;
            xFilter = new XElement("Filter", new XAttribute("type", eType));
        }

        public void GetDescription(out string sName, out string sDescription, out EBEProcessingFilterType eType)
        {
            sName = this.eType.ToString();
            sDescription = this.eType == EBEProcessingFilterType.HDX4MCFVideoEnhancer ? "Video enhancer" : "Video rotator";
            eType = this.eType;
        }

        public void GetSettingsZones(out IHDX4MediaConverterFiltersSettingsZones pZones)
        {
            pZones = this;
        }

        public void AddZone(int iStart, int iStop, out IHDX4MediaConverterFiltersSettings pZone)
        {
            XElement xZone = new XElement("Zone", new XAttribute("start", iStart), new XAttribute("stop", iStop));
            xFilter.Add(xZone);
            pZone = new FilterZone(xZone, eType);
        }
    }

    internal class ProcessorJob : IHDX4MediaConverterProcessorJob
    {
        internal readonly XElement xProcessor;

        internal ProcessorJob(EBEProcessingStreamType eType)
        {
            xProcessor = new XElement("Processor", new XAttribute("type", eType));
        }

        public void AddFilter(IHDX4MediaConverterFilter pFilter)
        {
            xProcessor.Add(((Filter)pFilter).xFilter);
        }
    }

    public class HDX4MediaConverterProcessorManagerClass : IHDX4MediaConverterProcessorManager
    {
        public void CreateProcessor(EBEProcessingStreamType eType, out IHDX4MediaConverterProcessorJob pProcessor)
        {
            pProcessor = new ProcessorJob(eType);
        }

        public void CreateFilter(EBEProcessingFilterType eType, out IHDX4MediaConverterFilter pFilter)
        {
            pFilter = new Filter(eType);
        }
    }

    /// <summary>
    /// Builds a conversion job; Get gives it as XML for HDX4MediaConverter2Impl or the player.
    /// </summary>
    public class CHDX4MediaConverterJob2Impl
    {
        private readonly XElement xJob = new XElement("Job");

        public void CreateFileJob(string sSourceFile)
        {
            xJob.SetElementValue("Source", sSourceFile);
        }

        /// <summary>
        /// Takes a profile file's path or the profile's XML text.
        /// </summary>
        public void LoadProfile(string sProfile)
        {
            XElement xProfile = sProfile.TrimStart().StartsWith("<") ? XElement.Parse(sProfile) : XElement.Load(sProfile);
            xJob.SetElementValue("Profile", null);
            xJob.Add(new XElement("Profile", xProfile));
        }

        public void SetTargetFileName(string sTargetFile)
        {
            xJob.SetElementValue("Target", sTargetFile);
        }

        /// <summary>
        /// The part to convert in seconds; a stop of -1 runs to the end of the file.
        /// </summary>
        public void SelectPart(double dStart, double dStop)
        {
            xJob.SetElementValue("Part", null);
            xJob.Add(new XElement("Part", new XAttribute("start", dStart), new XAttribute("stop", dStop)));
        }

        public void AddVideoStream(int iStream, EBEStreamIDType eIDType, EBEStreamEditingMode eMode, IHDX4MediaConverterProcessorJob pProcessor)
        {
            xJob.Add(new XElement("VideoStream", new XAttribute("index", iStream), new XAttribute("idType", eIDType), new XAttribute("mode", eMode),
                ((ProcessorJob)pProcessor).xProcessor));
        }

        public void Get(out string sXml)
        {
            sXml = xJob.ToString();
        }
    }

    #endregion Job

    #region Converter

    public delegate void HDX4MediaConverterProgressHandler(int iPermille);

    /// <summary>
    /// Runs a job with ffmpeg: the part as start and stop, the rotation, and the output format
    /// by the target's extension.
    /// </summary>
    public class HDX4MediaConverter2Impl
    {
        private Process oProcess;
        private volatile bool bAbort;

        /// <summary>
        /// Progress of the running job in permille (0 to 1000).
        /// </summary>
        public event HDX4MediaConverterProgressHandler OnProgress;

        /// <summary>
        /// Converts the job and returns when it ends: 0 when done, else ffmpeg's exit code, with
        /// the last line that ffmpeg wrote as the error text.
        /// </summary>
        public int Convert(string sJobXml, out string sError)
        {
            XElement xJob = XElement.Parse(sJobXml);
            string sSource = (string)xJob.Element("Source");
            XElement xPart = xJob.Element("Part");
            double dStart = xPart == null ? 0 : (double)xPart.Attribute("start");
            double dStop = xPart == null ? -1 : (double)xPart.Attribute("stop");
            XAttribute xRotation = xJob.Descendants("Zone").Select(x => x.Attribute("rotation")).FirstOrDefault(x => x != null);

            // the length of the part, for the progress
            double dLength = dStop - dStart;
            if (dStop < 0)
            {
                HDX4MediaRevealClass oReveal = new HDX4MediaRevealClass();
                oReveal.Open(sSource);
                oReveal.GetDuration(out dLength);
                dLength -= dStart;
            }

            string sArguments = "-nostdin -v error -n -progress pipe:1 -ss " + dStart.ToString(CultureInfo.InvariantCulture);
            if (dStop >= 0)
                sArguments += " -to " + dStop.ToString(CultureInfo.InvariantCulture);
            sArguments += " -i \"" + sSource + "\"";
            // mode 90 turns clockwise, 270 counter-clockwise
            if (xRotation != null && xRotation.Value == EBEPFRotationMode.EBEPFRotationMode90.ToString())
                sArguments += " -vf transpose=clock";
            if (xRotation != null && xRotation.Value == EBEPFRotationMode.EBEPFRotationMode270.ToString())
                sArguments += " -vf transpose=cclock";
            if (xRotation != null && xRotation.Value == EBEPFRotationMode.EBEPFRotationMode180.ToString())
                sArguments += " -vf hflip,vflip";
            sArguments += " \"" + (string)xJob.Element("Target") + "\"";

            ProcessStartInfo startInfo = new ProcessStartInfo("ffmpeg", sArguments);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            string sLastError = "";
            bAbort = false;
            try
            {
                oProcess = new Process();
                oProcess.StartInfo = startInfo;
                oProcess.ErrorDataReceived += delegate (object sender, DataReceivedEventArgs e)
                {
                    if (!string.IsNullOrEmpty(e.Data))
                        sLastError = e.Data;
                };
                oProcess.Start();
                oProcess.BeginErrorReadLine();
                if (bAbort)
                    Abort();

                string sLine;
                while ((sLine = oProcess.StandardOutput.ReadLine()) != null)
                {
                    long lTime;
                    if (sLine.StartsWith("out_time_us=") && long.TryParse(sLine.Substring(12), out lTime) && dLength > 0 && OnProgress != null)
                        OnProgress((int)Math.Max(0, Math.Min(1000, lTime / 1000.0 / dLength)));
                    if (sLine == "progress=end" && OnProgress != null)
                        OnProgress(1000);
                }
                oProcess.WaitForExit();
                sError = sLastError;
                return oProcess.ExitCode;
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Ends the running job.
        /// </summary>
        public void Abort()
        {
            bAbort = true;
            try
            {
                oProcess.Kill();
            }
            catch
            {
            }
        }
    }

    #endregion Converter
}
