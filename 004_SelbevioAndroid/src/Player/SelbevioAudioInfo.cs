using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
    class SelbevioAudioInfo : IAudioInfo
    {
        public SelbevioAudioInfo(AudioInfoDetail detail)
        {
            this.Detail = detail;
            // Description is fixed at construction from Detail.ToString(), for example
            // "SelbevioMediaInfo: Detail=X". It does not follow any later change.
            this.Description = string.Format("SelbevioMediaInfo: Detail={0}", Detail.ToString());
        }

        public string Description
        {
            get;
            private set;
        }

        public AudioInfoDetail Detail
        {
            get;
            private set;
        }
    }
}
