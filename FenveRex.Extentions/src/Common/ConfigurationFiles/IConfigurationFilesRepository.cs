/*
 * The contract for a store of configurations read from files, each wrapped in
 * DeserializedObjectFromFile. It covers saving, deleting, renaming, creating a copy under a new
 * name, getting and setting the default, and reloading from disk.
 */
using System.Collections.Generic;

namespace FenveRex.Extentions.Common.ConfigurationFiles
{
    public interface IConfigurationFilesRepository<T>
    {
        IEnumerable<DeserializedObjectFromFile<T>> Configurations { get; }

        void Save(DeserializedObjectFromFile<T> item);

        void Delete(DeserializedObjectFromFile<T> item);

        void Rename(DeserializedObjectFromFile<T> item, string newName);

        /// <summary>
        /// Takes an existing item to base the new configuration on, plus the name for the new one.
        /// </summary>
        DeserializedObjectFromFile<T> New(DeserializedObjectFromFile<T> itemFrom, string configurationName);

        DeserializedObjectFromFile<T> GetDefaultConfig();

        void SetDefaultConfig(DeserializedObjectFromFile<T> item);

        void ReLoad();
    }
}
