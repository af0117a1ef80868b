/*
 * A pick filter that accepts elements passing its base category filter only when their range-pipe
 * boolean parameter, named by GlobalConstants.ParameterName_RangePipe, reads true. A static check
 * walks from a pipe through its connected tees and requires everything connected to each tee to be
 * a range pipe; IsRangePipe reads the same parameter for a single pipe. Errors are logged through
 * DebugUtils and treated as rejection.
 */
using System;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.Global;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace NordeMex.MepUtils.SelectionFilters
{
    /// <summary>
    /// The outer class only groups nested filter types.
    /// </summary>
    public class SelectionFiletersMEP
    {
        public class RangePipeFilter : ElementUtils.SelectionFilter.ElementCategoryFilter
        {
            public RangePipeFilter(BuiltInCategory[] allowedCategories, bool chekForInstance = false)
                : base(allowedCategories, chekForInstance)
            {
            }

            /// <summary>
            /// The category test of the base class runs first, so the parameter is read only for
            /// elements in an allowed category; any exception gives false.
            /// </summary>
            public override bool AllowElement(Element element)
            {
                try
                {
                    if (base.AllowElement(element))
                    {
                        bool isRangePipe = ParameterUtils.GetParameterValueAsBooleanNotNullable(element, GlobalConstants.ParameterName_RangePipe);

                        if (isRangePipe)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" aaaa  ", ex);
                }

                return false;
            }

            /// <summary>
            /// Non-pipes give false; a pipe passes when every element connected to each of its tees
            /// is a range pipe, while neighbours that are not tees are ignored. Example: pipe A
            /// joins tee T, which joins pipes A, B and C; if C's parameter is false the result is
            /// false.
            /// </summary>
            public static bool AdditionalCheck(Element element)
            {
                try
                {
                    Pipe rPipe = element as Pipe;
                    if (rPipe == null) return false;

                    var elements = ConnectorUtils.GetConnectedElements(element, null);

                    foreach (Element item in elements)
                    {
                        // The per-neighbour try means an exception on one neighbour skips it, and
                        // it counts as passing.
                        try
                        {
                            FamilyInstance fi = item as FamilyInstance;

                            if (fi != null)
                            {
                                PartType pt = PartTypeUtils.GetPartType(fi.Symbol);

                                if (pt == PartType.Tee)
                                {
                                    var elementsFi = ConnectorUtils.GetConnectedElements(fi, null);

                                    foreach (var e in elementsFi)
                                    {
                                        // A neighbour of the tee that is not a Pipe, such as
                                        // another fitting, becomes null and fails this test.
                                        if (!IsRangePipe(e as Pipe))
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" aaaa  ", ex);
                }

                return false;
            }

            /// <summary>
            /// A null pipe gives false without reading any parameter; a read failure is logged and
            /// also gives false.
            /// </summary>
            public static bool IsRangePipe(Pipe pipe)
            {
                try
                {
                    if (pipe == null) return false;
                    return ParameterUtils.GetParameterValueAsBooleanNotNullable(pipe, GlobalConstants.ParameterName_RangePipe);
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" ConnectSprinklers2RangePipes(string transactionGroupName, bool justSelected, bool defaultConfiguration)  ", ex);
                }

                return false;
            }

        }
    }
}
