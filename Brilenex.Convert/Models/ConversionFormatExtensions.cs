namespace Brilenex.Convert.Models
{
    public static class ConversionFormatExtensions
    {
        /// <summary>
        /// Every format that is not a video container counts as audio, Unknown included: the
        /// YouTube host asks for the audio stream of a video download with Unknown.
        /// </summary>
        public static bool IsAudio(this ConversionFormat format)
        {
            switch (format)
            {
                case ConversionFormat.Mp4:
                case ConversionFormat.Mkv:
                case ConversionFormat.Mpeg:
                case ConversionFormat.Webm:
                    return false;
                default:
                    return true;
            }
        }
    }
}
