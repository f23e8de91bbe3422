/*
 * Base for extractors that decode samples from an IMediaSource, leaving track selection, reading
 * and seeking to subclasses. SetDataSource checks a source and claims it through its InUse flag.
 * It then releases any previous source and only afterwards calls the OnSetDataSource hook, so a
 * subclass always receives a source that is already claimed. Subclasses call WaitForData before
 * reading, to block until the source holds enough bytes. It returns false when the wait is
 * cancelled and throws NoProgressOnReadException when the source reports a timeout.
 */
namespace Syroza.Selbevio.Player
{
    public abstract class AudioExtractor : IMediaExtractor
    {
        private const string TAG = "AudioExtractor";
        /// <summary>
        /// Passed to the source as its wait limit; with AudioStreamMediaSource each wait for one
        /// download progress signal may last this long, so a slow but moving download can wait
        /// longer in total.
        /// </summary>
        public const int WAIT_LIMIT_MS = 10000;

        private IMediaSource audio_source = null;

        #region Abstract Methods

        public abstract long SampleTime { get; }

        public abstract void SelectTrack(int track);
        public abstract bool GetTrackFormat(int track, IMediaFormat mediaFormat);
        public abstract bool Advance();

        public abstract int ReadSampleData(IMediaBuffer buffer, int offset, int safeReadWaitMsec = 0);

        public abstract void CancelIfWaiting();
        public abstract int Seek(int msec, System.IO.SeekOrigin origin);

        #endregion Abstract Methods

        #region Public Properties

        public IMediaSource MediaSource {
            get { return audio_source; }
        }

        #endregion Public Properties

        protected abstract void OnSetDataSource(IMediaSource source);

        /// <summary>
        /// A null or invalid source throws InvalidSourceException and leaves the current source
        /// set. Setting the same source again releases it and then reclaims it, because with
        /// AudioStreamMediaSource claiming a source that is already claimed throws
        /// AlreadyInUseException.
        /// </summary>
        public void SetDataSource(IMediaSource source)
        {
            if (source != null && source.IsValid) {
                // Claims a different new source before releasing the previous one, so the previous
                // source stays set if the claim throws.
                bool same_source = source == audio_source;
                if (!same_source) {
                    source.InUse = true;
                }
                ReleaseDataSource();

                audio_source = source;
                if (same_source) {
                    audio_source.InUse = true;
                }

                OnSetDataSource(source);
            } else {
                throw new InvalidSourceException(string.Format("Invalid media source, {0}", (source != null ? "source is uninitialized" : "source is null")));
            }
        }

        public virtual void ReleaseDataSource()
        {
            if (audio_source != null) {
                audio_source.InUse = false;
                audio_source = null;
            }
        }

        #region Protected Methods

        /// <summary>
        /// Needs a data source to be set. Success, and any status other than Cancelled and
        /// TimedOut, returns true.
        /// </summary>
        protected bool WaitForData(long currPosMsec, long bytes, int bitRate, int safeReadWaitMsec = 0)
        {
            if (!audio_source.IsValid) {
                Hyena.Log.Error(TAG, "WaitForData() - AudioStream is null or disposed!");
                return false;
            }

            switch (audio_source.WaitForData(currPosMsec, bytes, bitRate, WAIT_LIMIT_MS, safeReadWaitMsec)) {
                case WaitStatus.Cancelled: {
                    Hyena.Log.Warning(TAG, "WaitForData() - Cancelled");

                    return false;
                }
                case WaitStatus.TimedOut: {
                    throw new NoProgressOnReadException(string.Format("Audio source hasn't fully loaded, size is {0}, need {1} for frame size, timed out after {2} ms",
                                                                      audio_source.CurrDataSize, bytes, WAIT_LIMIT_MS));
                }
            }

            return true;
        }

        #endregion Protected Methods
    }
}
