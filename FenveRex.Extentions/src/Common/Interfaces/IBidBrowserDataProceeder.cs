/*
 * Prepares a DataTable for the browser and can update the parameter dictionary, which is passed by
 * ref.
 */
using System.Collections.Generic;
using System.Data;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IBidBrowserDataProceeder
    {
        void PrepareBidBrowserData(
            DataTable dt,
            ref Dictionary<string, ParameterInfo> allParameters);
    }
}
