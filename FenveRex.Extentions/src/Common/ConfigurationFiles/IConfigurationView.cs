/*
 * The contract for a view that lists configurations of type T and shows one of them. It raises an
 * event for each user action. Each event passes only sender and EventArgs, so it carries no
 * configuration item.
 */
using System;
using System.Collections.Generic;

namespace FenveRex.Extentions.Common.ConfigurationFiles
{
    public interface IConfigurationView<T>
    {
        event EventHandler ConfigurationChanged;
        event EventHandler NewConfiguration;
        event EventHandler SaveConfiguration;
        event EventHandler DeleteConfiguration;
        event EventHandler RenameConfiguration;
        event EventHandler SetDefaultConfiguration;

        T SelectedConfiguration { get; set; }

        void LoadConfigurations(IEnumerable<T> configurations);

        void LoadConfiguration(T configuration);

        void SetConfiguration(T item);
    }
}
