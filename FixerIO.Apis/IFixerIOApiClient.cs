/*
 * Contract for the top-level client, exposing its conversion API read-only.
 */
namespace FixerIO.Apis
{
    public interface IFixerIOApiClient
    {
        IConvertApi ConvertApi { get; }
    }
}
