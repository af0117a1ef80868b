/*
 * Exposes a list of SortMark configurations, each wrapped as a
 * DeserializedObjectFromFile<SMConfig>, through Configs. The list stays null until something
 * assigns it.
 */
using System;
using System.Collections.Generic;
using FenveRex.Extentions.Common.ConfigurationFiles;
using FenveRex.Extentions.Common.Controls.SortMark.Config;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Controls.SortMark.Controllers
{
    public class SMConfigsController
    {
        #region Fields
        string _path;
        List<DeserializedObjectFromFile<SMConfig>> _configs;
        #endregion

        public List<DeserializedObjectFromFile<SMConfig>> Configs
        {
            get { return _configs; }
            set { _configs = value; }
        }

        public SMConfigsController(String path)
        {

            
        }
    }
}
