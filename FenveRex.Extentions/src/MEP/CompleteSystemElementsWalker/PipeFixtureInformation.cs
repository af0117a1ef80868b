/*
 * Holds an integer SK and a list of integer ids, which the constructor sets to zero and an empty
 * list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// 管道建筑信息类
    /// </summary>
  public  class PipeFixtureInformation
    {
      public int SK;

      public List<int> FixturIdList;

      public PipeFixtureInformation()
      {
          SK = 0;
          // Created here so callers can add ids without a null check.
          FixturIdList = new List<int>();
      }
    }
}
