/*
 * Creates Revit assembly instances from element ids and records each new instance with its
 * intended name in a caller-owned dictionary for later naming. A failure preprocessor lets
 * assembly-creation transactions continue by deleting two known warnings.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
  internal class AssemblyCreationController
  {
    public bool CreateAssembly(List<ElementId> elements, ElementId categoryId, Document doc, string assemblyName, ref int lastNamingIndex, ref Dictionary<AssemblyInstance, String> forNaming)
    {
      AssemblyInstance ai = null;

      // An invalid naming category returns false without calling Create.
      if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, elements))
      {
        try
        {
          // Any exception from Create or from adding to forNaming turns into a false result.
          ai = AssemblyInstance.Create(doc, elements, categoryId);  //Operations below can rise an excpetion.
          forNaming.Add(ai, assemblyName);
        }
        catch (Exception)
        {
          return false;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Case-sensitive prefix test; a null or whitespace instance name gives false. Example: "Wall
    /// Assembly 3" with "Wall Assembly" gives true.
    /// </summary>
    public static bool IsAssemblyTypeNameStartingWithString(string assemblyInstanceTypeName, string assemblyTypeName)
    {
      if (!string.IsNullOrWhiteSpace(assemblyInstanceTypeName) && assemblyInstanceTypeName.StartsWith(assemblyTypeName))
      {
        return true;
      }
      return false;
    }
  }
  public class NewAssemblyCreatedMessageSwallower : IFailuresPreprocessor
  {
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
      IList<FailureResolutionType> types = new List<FailureResolutionType>();
      IList<FailureMessageAccessor> messages = new List<FailureMessageAccessor>();

      messages = failuresAccessor.GetFailureMessages();
      string nameFailTran = failuresAccessor.GetTransactionName();
      foreach (FailureMessageAccessor message in messages)
      {
        types = failuresAccessor.GetAttemptedResolutionTypes(message);
        // Once three or more resolutions were tried for a message, control passes to the user.
        if (types.Count >= 3)
        {
          return FailureProcessingResult.WaitForUserInput;
        }        
        FailureDefinitionId id = message.GetFailureDefinitionId();
        System.Guid g1 = new System.Guid("1f82236b-e271-49eb-8ed4-8288df919ef8");    //Message Id for Cannot set exact boundaries of the created assembly message, it just creates a warning.
        System.Guid g2 = new System.Guid("16f356e5-5432-452c-acce-4592ee79a910");
        // Only warnings with these ids are deleted; errors are left alone.
        if (id.Guid == g1 || id.Guid == g2)
        {
          if (message.GetSeverity() == FailureSeverity.Warning)
          {
            failuresAccessor.DeleteWarning(message);
          }
        }
      }
      return FailureProcessingResult.Continue;
    }
  }
}
