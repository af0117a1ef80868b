/*
 * Connects a configuration view to a file repository of SMConfig items. The constructor subscribes
 * to the view's six events and fills the view at once. The create, rename and delete handlers
 * change the repository and then call LoadConfigurations. That call reloads the files, refills the
 * list and selects the repository's default. So a handler that wants a given item selected
 * afterwards must either make it the default before the reload or set it on the view after.
 */
using Tallenex.Mui;
using FenveRex.Extentions.Common.ConfigurationFiles;
using FenveRex.Extentions.Common.Controls.SortMark.Config;
using FenveRex.Extentions.Utilities;

using NordeMex.Utilities;

using System;
using System.Windows.Forms;


namespace FenveRex.Extentions.Common.Controls.SortMark.MultiConfig
{

    public class SMMultiConfigPresenter
    {
        
        private readonly IConfigurationView<DeserializedObjectFromFile<SMConfig>> _view;
        private readonly IConfigurationFilesRepository<SMConfig> _repository;

        public SMMultiConfigPresenter(IConfigurationView<DeserializedObjectFromFile<SMConfig>> view, IConfigurationFilesRepository<SMConfig> repository)
        {
            this._view = view;
            this._repository = repository;

            // The handlers are attached before the first load, so the view can raise events from
            // the moment it is filled.
            view.ConfigurationChanged += ConfigurationChanged;
            view.NewConfiguration += NewConfiguration;
            view.SaveConfiguration += SaveConfiguration;
            view.DeleteConfiguration += DeleteConfiguration;
            view.RenameConfiguration += RenameConfiguration;
            view.SetDefaultConfiguration += SetDefaultConfiguration;

            LoadConfigurations();
        }

        /// <summary>
        /// Can also be called from outside to resync the view after the files change. It ends with
        /// the repository's default selected, not the previous selection.
        /// </summary>
        public void LoadConfigurations()
        {
            _repository.ReLoad();
            _view.LoadConfigurations(_repository.Configurations);
            _view.SetConfiguration(_repository.GetDefaultConfig());
        }

        /// <summary>
        /// Refreshes the editor with whichever item the view reports as selected.
        /// </summary>
        private void ConfigurationChanged(object sender, EventArgs e)
        {
            _view.LoadConfiguration(_view.SelectedConfiguration);
        }

        #region MultiConfigurationControler
        
        /// <summary>
        /// Creates a configuration from the selected one under a name typed by the user. Nothing
        /// happens when nothing is selected or the dialog is cancelled.
        /// </summary>
        private void NewConfiguration(object sender, EventArgs e)
        {
            if (_view.SelectedConfiguration != null)
            {
                string defaultName = _view.SelectedConfiguration.Item.ConfigurationName;
                // When the selection is the "please select" placeholder entry, its caption is not
                // offered as a name; the "new name" caption is offered instead.
                if (defaultName == Localization.GetString("globalCaptionPleaseSelectConfiguration"))
                {
                    defaultName = Localization.GetString("globalCaptionNewName");
                }

                string newConfigurationName = GetName(defaultName);

            // GetName returns an empty string on Cancel, so a cancelled dialog stops here
            // silently.
            if (!string.IsNullOrWhiteSpace(newConfigurationName))
                {

                    // The name must pass the file-name check and must not equal the placeholder
                    // caption; otherwise a warning is shown and nothing is created.
                    if (InputOutputUtilities.ValidateFileName(newConfigurationName) && newConfigurationName != Localization.GetString("globalCaptionPleaseSelectConfiguration"))
                    {
                        DeserializedObjectFromFile<SMConfig> newConfiguration = _repository.New(_view.SelectedConfiguration, newConfigurationName);

                        // The reload comes before selecting so that the new item is already in the
                        // view's list when it is set.
                        LoadConfigurations();

                        // A null result from New leaves the reloaded view showing the old default.
                        if (newConfiguration != null)
                    {
                            _repository.SetDefaultConfig(newConfiguration);
                            _view.SetConfiguration(newConfiguration);
                            _repository.SetDefaultConfig(newConfiguration);
                        }
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNameContainsInvalidCharacters"), MessageBoxIcon.Exclamation, true, false);
                    }
                }
            }
        }


        private void SaveConfiguration(object sender, EventArgs e)
        {
            // Saving acts only on the current selection; with none, the click does nothing.
            if (_view.SelectedConfiguration != null)
            {
                    _repository.Save(_view.SelectedConfiguration);
            }
        }

        private void DeleteConfiguration(object sender, EventArgs e)
        {

            if (_view.SelectedConfiguration != null)
            {
                // After the delete, the reload selects whatever the repository then reports as
                // default.
                _repository.Delete(_view.SelectedConfiguration);
                LoadConfigurations();
              

            }
            

            
        }

        /// <summary>
        /// Shared by New and Rename, so both show the rename caption. The result is the typed value
        /// on OK and an empty string on any other dialog result.
        /// </summary>
        private string GetName(string defaultName)
        {
            FormGetValue _form = new FormGetValue(Localization.GetString("globalCaptionRename"), typeof(string), Localization.GetString("messageEnterConfigurationName"));
            _form.SetDefaultValueString(defaultName);
            if (_form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return _form.ReturnValue;
            }

            return "";
        }


        /// <summary>
        /// Follows the same naming rules as NewConfiguration but changes the selected item in
        /// place.
        /// </summary>
        private void RenameConfiguration(object sender, EventArgs e)
        {

            if (_view.SelectedConfiguration != null)
            {
                string defaultName = _view.SelectedConfiguration.Item.ConfigurationName;
                if (defaultName == Localization.GetString("globalCaptionPleaseSelectConfiguration"))
                {
                    defaultName = Localization.GetString("globalCaptionNewName");
                }

                string newConfigurationName = GetName(defaultName);

                if (!string.IsNullOrWhiteSpace(newConfigurationName))
                {

                    if (InputOutputUtilities.ValidateFileName(newConfigurationName) && newConfigurationName != Localization.GetString("globalCaptionPleaseSelectConfiguration"))
                    {
                        _repository.Rename(_view.SelectedConfiguration, newConfigurationName);

                        // Marking the renamed item as default before the reload makes
                        // LoadConfigurations select it again under its new name.
                        _repository.SetDefaultConfig(_view.SelectedConfiguration);
                        LoadConfigurations();
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNameContainsInvalidCharacters"), MessageBoxIcon.Exclamation, true, false);
                    }
                }
            }
        }

        private void SetDefaultConfiguration(object sender, EventArgs e)
        {
            // An exception from the repository is caught and ignored here, so the view receives no
            // error.
            try
            {
                _repository.SetDefaultConfig( _view.SelectedConfiguration);
            }
            catch
            {

            }
        }

        #endregion

    }
}
