/*
 * Exposes a settable serializable dictionary of named setting values.
 */
namespace FenveRex.Extentions.Common.FormSettings
{
    public interface ISettingsProvider
    {
        SerializableDictionary<string, object> Settings { get; set; }
    }
}
