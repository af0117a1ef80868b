/*
 * The contract for restoring defaults, adding default rows to a DataTable passed by ref, and
 * raising an external event.
 */
using System;
using System.Data;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IDefaultConfigurationControler
    {
        void SetDefault();
        event EventHandler ExternalEventHandler;
        void AddDefaultConfigurations(ref DataTable dt);
    }
}
