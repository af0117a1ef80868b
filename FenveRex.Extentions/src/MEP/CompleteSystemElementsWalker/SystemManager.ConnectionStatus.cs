/*
 * Defines the connection states nested in the partial SystemManager class, so other code refers to
 * them as SystemManager.ConnectionStatus.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.MEP.SystemElementsWalker;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// 连接状态
        /// 1）空：没有与任何构件连接
        /// 2）连接到含接口为配送有接口的配件
        /// 3）连接到有接口但无配送的配件
        /// 4）连接到通过检查的封闭阀件
        /// 5）为系统网络的末端构件
        /// </summary>
        public enum ConnectionStatus {
            /// <summary>
            /// Empty is the first member, so it has the value 0 and is the enum's default, which an
            /// unassigned field of this type holds.
            /// </summary>
            Empty,
            ConnectedToFittingWithDistribution,
            ConnectedToFittingWithRange,
            ConnectedToClosingFitting,
            EndingFitting
        }


    }
}
