/*
 * Helpers for Revit assembly instances. They read an assembly name parameter, pick one assembly
 * per assembly type, create assembly views and a sheet for each assembly, and find an assembly's
 * sheets and members. They also add or remove members, flatten members into their lowest-level
 * subcomponents, and rotate an assembly's transform about the vertical axis. Every method except
 * the constructor is static, and most catch exceptions and return an empty list, zero, false or
 * null rather than throw. Methods that create views or change members or transforms modify the
 * document, so callers must run them where Revit allows changes, such as inside an open
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.Geometry;
using NordeMex.Utilities;
using NordeMex.DebugUtilities;

namespace NordeMex.ElementUtils
{
   /// <summary>
   /// Holds no state; the methods share data only through the Document and elements passed to them.
   /// </summary>
   public class AssemblyUtils
   {

       public AssemblyUtils()
       {
       }

       /// <summary>
       /// Returns the value of the element's "FM SortMark" parameter, looked up through
       /// ParameterUtils. Returns an empty string when the element is null, the parameter is not
       /// found, or the lookup throws.
       /// </summary>
       public static string GetAssemblyName(Element superComponent)
       {
           string assemblyName = "";
           try { if (superComponent != null) { Parameter assemblyNameParam = ParameterUtils.GetParameter(superComponent, "FM SortMark"); if (assemblyNameParam != null) assemblyName = assemblyNameParam.AsString(); } }
           catch { }
           return assemblyName;
       }

       /// <summary>
       /// Keeps the first id seen for each distinct AssemblyTypeName, in input order. Example: ids
       /// 10, 11 and 12, where 10 and 12 have type name "A" and 11 has "B", give [10, 11]. Null,
       /// invalid and repeated ids are skipped, as are ids that do not resolve to an
       /// AssemblyInstance.
       /// </summary>
       public static List<ElementId> GetUniqeAssemblies(Document doc, List<ElementId> createdAssemblies)
       {
           List<ElementId> uniqueAssemblies = new List<ElementId>();
           // Type names already represented. List.Contains compares strings with default equality,
           // so names that differ only in case count as different types.
           List<String> usedAssemblies = new List<string>();
           try
           {
               foreach (ElementId elId in createdAssemblies)
               {
                   if (elId != null && elId != ElementId.InvalidElementId)
                   {
                       // Ids are compared by IntegerValue, so two ElementId objects holding the
                       // same value count as one.
                       if (!uniqueAssemblies.Any(x => x.IntegerValue == elId.IntegerValue))
                       {
                           // This per-id try means a failed lookup skips only that id, not the
                           // rest of the list.
                           try
                           {
                               AssemblyInstance assembly = CollectorUtils.GetElement(doc, elId) as AssemblyInstance;
                               if (assembly != null)
                               {
                                   if (!usedAssemblies.Contains(assembly.AssemblyTypeName))
                                   {
                                       usedAssemblies.Add(assembly.AssemblyTypeName);
                                       uniqueAssemblies.Add(elId);
                                   }
                               }
                           }
                           catch
                           {
                           }
                       }
                   }
               }
           }
           catch
           {
           }
           return uniqueAssemblies;
       }

       /// <summary>
       /// For each assembly id, creates a 3D orthographic view, three detail sections, a part list
       /// and a material takeoff, sets view scales, and then creates one sheet. The return value
       /// counts the assemblies for which every step finished without throwing. An exception skips
       /// the remaining steps for that assembly and moves to the next id. Views already made for
       /// that assembly are not removed here.
       /// </summary>
       public static int CreateAllAssemblyViews(Document doc, List<ElementId> assemblyIds)
       {
           int assemblyViewsCreated = 0;
           try
           {
               foreach (ElementId assemblyId in assemblyIds)
               {
                   // The try is per assembly, so one failing assembly does not stop the others.
                   try
                   {
                       View3D _3dOrthoAssemblyView = AssemblyViewUtils.Create3DOrthographic(doc, assemblyId);
                       ViewSection detailSectionFrontalView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationTop);
                       ViewSection detailSectionSideView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationBottom);
                       ViewSection detailSectionTopView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationLeft);
                       View partListView = AssemblyViewUtils.CreatePartList(doc, assemblyId);
                       View materialTakeoff = AssemblyViewUtils.CreateMaterialTakeoff(doc, assemblyId);
                       ViewUtils.SetViewScale(_3dOrthoAssemblyView, 100);
                       ViewUtils.SetViewScale(detailSectionFrontalView, 100);
                       ViewUtils.SetViewScale(detailSectionSideView, 100);
                       ViewUtils.SetViewScale(partListView, 100);
                       ViewUtils.SetViewScale(materialTakeoff, 100);
                       // Only the first title block symbol is used, because the break ends the
                       // loop after one sheet. With no title blocks, the sheet is created with
                       // ElementId(-1), which is the same value as ElementId.InvalidElementId.
                       FamilySymbolSet titleblocks = CollectorUtils.GetTitleBlocksFamilySymbolSet(doc);
                       if (titleblocks != null && titleblocks.Size > 0)
                       {
                           foreach (FamilySymbol romtBlock in titleblocks)
                           {
                               ViewSheet assemblyListSheet = AssemblyViewUtils.CreateSheet(doc, assemblyId, romtBlock.Id);
                               ViewUtils.SetViewScale(assemblyListSheet, 100);
                               break;
                           }
                       }
                       else AssemblyViewUtils.CreateSheet(doc, assemblyId, new ElementId(-1));
                       // Incremented only after the sheet call returns, so assemblies that failed
                       // partway are not counted.
                       ++assemblyViewsCreated;
                   }
                   catch
                   {
                   }
               }
           }
           catch
           {
           }
           return assemblyViewsCreated;
       }

       /// <summary>
       /// Follows the same flow as CreateAllAssemblyViews. It creates four detail sections, with
       /// the ElevationTop, ElevationLeft, DetailSectionB and ElevationRight orientations, instead
       /// of three.
       /// </summary>
       public static int CreateAllAssemblyViewsSmartWalls(Document doc, List<ElementId> assemblyIds)
       {
           int assemblyViewsCreated = 0;
           try
           {
               foreach (ElementId assemblyId in assemblyIds)
               {
                   try
                   {
                       View3D _3dOrthoAssemblyView = AssemblyViewUtils.Create3DOrthographic(doc, assemblyId);
                       ViewSection detailSectionFrontalView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationTop);
                       ViewSection detailSectionSideView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationLeft);
                       ViewSection detailSectionBackSideView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.DetailSectionB);
                       ViewSection detailSectionTopView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationRight);
                       View partListView = AssemblyViewUtils.CreatePartList(doc, assemblyId);
                       View materialTakeoff = AssemblyViewUtils.CreateMaterialTakeoff(doc, assemblyId);
                       ViewUtils.SetViewScale(_3dOrthoAssemblyView, 100);
                       ViewUtils.SetViewScale(detailSectionFrontalView, 100);
                       ViewUtils.SetViewScale(detailSectionBackSideView, 100);
                       ViewUtils.SetViewScale(detailSectionTopView, 100);
                       ViewUtils.SetViewScale(partListView, 100);
                       ViewUtils.SetViewScale(materialTakeoff, 100);
                       // Uses the same title block choice as above: the first symbol found, or the
                       // invalid id when the set is null or empty.
                       FamilySymbolSet titleblocks = CollectorUtils.GetTitleBlocksFamilySymbolSet(doc);
                       if (titleblocks != null && titleblocks.Size > 0)
                       {
                           foreach (FamilySymbol romtBlock in titleblocks)
                           {
                               ViewSheet assemblyListSheet = AssemblyViewUtils.CreateSheet(doc, assemblyId, romtBlock.Id);
                               ViewUtils.SetViewScale(assemblyListSheet, 100);
                               break;
                           }
                       }
                       else AssemblyViewUtils.CreateSheet(doc, assemblyId, new ElementId(-1));
                       ++assemblyViewsCreated;
                   }
                   catch
                   {
                   }
               }
           }
           catch
           {
           }
           return assemblyViewsCreated;
       }

       /// <summary>
       /// Scans every non-type ViewSheet in the assembly's document and keeps the sheets associated
       /// with this assembly. The cost grows with the number of sheets in the model. A null
       /// assembly gives an empty list.
       /// </summary>
       public static List<ViewSheet> GetAssemblySheets(AssemblyInstance assembly)
       {
           List<ViewSheet> assembliesSheets = new List<ViewSheet>();
           try
           {
               if (assembly != null)
               {
                   FilteredElementCollector sheetCollector = new FilteredElementCollector(assembly.Document);
                   sheetCollector.OfClass(typeof(ViewSheet)).WhereElementIsNotElementType();
                   foreach (ViewSheet view in sheetCollector)
                   {
                       if (view != null)
                       {
                           try
                           {
                               // A sheet whose property read throws is skipped, and scanning
                               // continues.
                               if (view.AssociatedAssemblyInstanceId == assembly.Id)
                               {
                                   assembliesSheets.Add(view);
                               }
                           }
                           catch
                           {
                           }
                       }
                   }
               }
           }
           catch (Exception ex)
           {
               DebugUtils.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", ex);
           }
           return assembliesSheets;
       }

       /// <summary>
       /// Finds the assembly related to an element by checking, in order: the element's own
       /// AssemblyInstanceId when it is valid, then a View's AssociatedAssemblyInstanceId, then the
       /// element itself if it is an AssemblyInstance. Because the member check comes first, an
       /// AssemblyInstance with a valid AssemblyInstanceId yields that id's assembly, not itself.
       /// Returns null when no case matches, on a failed cast, or on an exception.
       /// </summary>
       public static AssemblyInstance GetAssemblyFromElement(Element e)
       {
           try
           {
               if (e != null && e.AssemblyInstanceId != ElementId.InvalidElementId)
               {
                   return CollectorUtils.GetElement(e.Document, e.AssemblyInstanceId) as AssemblyInstance;
               }
               else if (e != null && e is View)
               {
                   View view = e as View;
                   if (view.AssociatedAssemblyInstanceId != ElementId.InvalidElementId)
                   {
                       return CollectorUtils.GetElement(e.Document, view.AssociatedAssemblyInstanceId) as AssemblyInstance;
                   }
               }
               else if (e != null && e is AssemblyInstance)
               {
                   return e as AssemblyInstance;
               }
           }
           catch
           {
           }
           return null;
       }

       /// <summary>
       /// Adds one element by wrapping its id in a one-item list for AddMemberIds. Null arguments
       /// return silently, and API exceptions are logged through DebugUtils, not rethrown. The
       /// method never reassigns assemblyInstance; the change is made on the object passed in.
       /// </summary>
       public static void AddMember(ref AssemblyInstance assemblyInstance, Element member)
       {
           try
           {
               if (assemblyInstance == null || member == null) return;
               List<ElementId> dataList = new List<ElementId>();
               dataList.Add(member.Id);
               assemblyInstance.AddMemberIds(dataList);
           }
           catch (Exception ex)
           {
               DebugUtils.WriteLine(" AddMember(ref AssemblyInstance assemblyInstance, Element member)  ", ex);
           }
       }

       public static void AddMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToAdd)
       {
           try
           {
               if (assemblyInstance == null || membersToAdd == null) return;
               // The ids are projected before AddMemberIds is called. A null item throws here, so
               // nothing is added and the exception is only logged.
               List<ElementId> dataList = membersToAdd.Select (x=> x.Id).ToList();
               assemblyInstance.AddMemberIds(dataList);
           }
           catch (Exception ex)
           {
               DebugUtils.WriteLine(" AddMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToAdd)  ", ex);
           }
       }

       /// <summary>
       /// Removes the listed elements with one RemoveMemberIds call. The null handling and logging
       /// are the same as in the Element overload of AddMembers.
       /// </summary>
       public static void RemoveMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToDelete)
       {
           try
           {
               if (assemblyInstance == null || membersToDelete == null) return;
               List<ElementId> dataList = membersToDelete.Select(x => x.Id).ToList();
               assemblyInstance.RemoveMemberIds(dataList);
           }
           catch (Exception ex)
           {
               DebugUtils.WriteLine(" DeleteMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToDelete)  ", ex);
           }
       }

       /// <summary>
       /// Makes destination a member of the assembly that source is associated with, found through
       /// GetAssemblyInstance. Returns early when source has no associated assembly. A null source
       /// throws on the first property read, and the exception is logged.
       /// </summary>
       public static void CopyAssemblyInstanceId(View source, ref View destination)
       {
           try
           {
               if (source.AssociatedAssemblyInstanceId == ElementId.InvalidElementId) return;
               AssemblyInstance assemblyInstance = AssemblyUtils.GetAssemblyInstance(source);
               AssemblyUtils.AddMember(ref assemblyInstance, destination);
           }
           catch (Exception ex)
           {
               DebugUtils.WriteLine(" aaaa  ", ex);
           }
       }

       /// <summary>
       /// Returns the assembly a view is associated with. Returns null for a null view, an
       /// unassociated view, or an id that does not cast to AssemblyInstance.
       /// </summary>
       public static AssemblyInstance GetAssemblyInstance(View view)
       {
           try
           {
               if (view == null) return null;
               if (view.AssociatedAssemblyInstanceId == ElementId.InvalidElementId) return null;
               return CollectorUtils.GetElement(view.Document, view.AssociatedAssemblyInstanceId) as AssemblyInstance;
           }
           catch (Exception ex)
           {
               DebugUtils.WriteLine(" aaaa  ", ex);
           }
           return null;
       }

       /// <summary>
       /// Resolves each member id to its Element, in GetMemberIds order, and skips ids that resolve
       /// to null or throw. A null assembly gives an empty list.
       /// </summary>
       public static List<Element> GetMembers(AssemblyInstance assemblyInstance)
       {
           List<Element> members = new List<Element>();
           try
           {
               if (assemblyInstance != null)
               {
                   List<ElementId> elementIdsInAssembly = assemblyInstance.GetMemberIds().ToList<ElementId>();
                   foreach (ElementId memberId in elementIdsInAssembly)
                   {
                       try
                       {
                           Element element = CollectorUtils.GetElement(assemblyInstance.Document, memberId);
                           if (element != null)
                           {
                               members.Add(element);
                           }
                       }
                       catch
                       {
                       }
                   }
               }
           }
           catch
           {
           }
           return members;
       }

       /// <summary>
       /// Overload taking ids directly. Does nothing for a null assembly or a null or empty list.
       /// Exceptions are swallowed without logging, unlike the Element overload.
       /// </summary>
       public static void AddMembers(ref AssemblyInstance assembly, List<ElementId> membersToAdd)
       {
           try
           {
               if (assembly != null && membersToAdd != null && membersToAdd.Count > 0)
               {
                   assembly.AddMemberIds(membersToAdd);
               }
           }
           catch
           {
           }
       }

        /// <summary>
        /// Appends the assembly's leaf elements to elementsForTag. Family instances that have
        /// subcomponents are expanded into the same list by SubComponentsUtils. Other members are
        /// added directly when their id is not already in the list. Nothing here catches
        /// exceptions, so they reach the caller. elementsForTag is read with Any, so it must not be
        /// null.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(AssemblyInstance assembly, ref List<Element> elementsForTag)
       {
           if (assembly != null)
           {
               List<Element> assemblyElements = AssemblyUtils.GetMembers(assembly);
               if (assemblyElements != null && assemblyElements.Count > 0)
               {
                   foreach (Element member in assemblyElements)
                   {
                       if (member is FamilyInstance)
                       {
                           FamilyInstance fi = member as FamilyInstance;
                           if (fi != null)
                           {
                               List<Element> subElements = SubComponentsUtils.GetSubComponents(fi);
                               if (subElements != null && subElements.Count > 0)
                               {
                                   SubComponentsUtils.GetAllLowestLevelSubcomonents(fi, ref elementsForTag, false);
                               }
                               else
                               {
                                   // The check runs against the whole list, so entries from
                                   // earlier calls also prevent duplicates.
                                   if (!elementsForTag.Any(x => x.Id == member.Id))
                                   {
                                       elementsForTag.Add(member);
                                   }
                               }
                           }
                       }
                       else
                       {
                           if (!elementsForTag.Any(x => x.Id == member.Id))
                           {
                               elementsForTag.Add(member);
                           }
                       }
                   }
               }
           }
       }

       /// <summary>
       /// Builds a flat list of the assembly's leaf elements with no duplicates. Members are
       /// resolved from their ids. A family instance that has subcomponents or a super component is
       /// replaced by the lowest-level subcomponents of its top super component, and other members
       /// are kept as they are. Returns null, not an empty list, when the assembly or its document
       /// is null, there are no member ids, or no id resolves.
       /// </summary>
       public static List<Element> GetAllAssemblyElements(AssemblyInstance assemblyInstance)
       {
           List<Element> allElements = null;
           if (assemblyInstance != null && assemblyInstance.Document != null)
           {
               List<Element> elementsOfAssembly = new List<Element>();
               ICollection<ElementId> memberIds = assemblyInstance.GetMemberIds();
               if (memberIds != null && memberIds.Count > 0)
               {
                   Element memberInAssembly;
                   foreach (ElementId memberId in memberIds)
                   {
                       memberInAssembly = CollectorUtils.GetElement(assemblyInstance.Document, memberId);
                       if (memberInAssembly != null)
                       {
                           elementsOfAssembly.Add(memberInAssembly);
                       }
                   }
                   if (elementsOfAssembly != null && elementsOfAssembly.Count > 0)
                   {
                       // usedElementsIds holds the integer ids already added. Example: members A
                       // and B share super component S with leaves L1 and L2. A adds L1 and L2,
                       // and B then adds nothing.
                       List<int> usedElementsIds;
                       FamilyInstance si;
                       List<Element> subElements;
                       usedElementsIds = new List<int>();
                       allElements = new List<Element>();
                       foreach (Element el in elementsOfAssembly)
                       {
                           if (el != null && el.Id != ElementId.InvalidElementId)
                           {
                               if (el is FamilyInstance)
                               {
                                   // The test is on a non-null result from GetSubComponents, not
                                   // on a non-empty one.
                                   if (SubComponentsUtils.GetSubComponents(el as FamilyInstance) != null || (el as FamilyInstance).SuperComponent != null)
                                   {
                                       si = SubComponentsUtils.GetSuperComponentFromElement(el as FamilyInstance);
                                       // A member whose super component cannot be found is dropped
                                       // entirely, not added itself.
                                       if (si == null)
                                           continue;
                                       subElements = new List<Element>();
                                       SubComponentsUtils.GetAllLowestLevelSubcomonents(si, ref subElements, false);
                                       if (subElements != null && subElements.Count > 0)
                                       {
                                           foreach (Element sub in subElements)
                                           {
                                               if (sub != null && sub.Id != ElementId.InvalidElementId)
                                               {
                                                   if (!usedElementsIds.Any(x => x == sub.Id.IntegerValue))
                                                   {
                                                       allElements.Add(sub);
                                                       usedElementsIds.Add(sub.Id.IntegerValue);
                                                   }
                                               }
                                           }
                                       }
                                   }
                                   else
                                   {
                                       // Family instances with no subcomponent relation are kept
                                       // as they are, once each.
                                       if (!usedElementsIds.Any(x => x == el.Id.IntegerValue))
                                       {
                                           allElements.Add(el);
                                           usedElementsIds.Add(el.Id.IntegerValue);
                                       }
                                   }
                               }
                               else
                               {
                                   if (!usedElementsIds.Any(x => x == el.Id.IntegerValue))
                                   {
                                       allElements.Add(el);
                                       usedElementsIds.Add(el.Id.IntegerValue);
                                   }
                               }
                           }
                       }
                   }
               }
           }
           return allElements;
       }

       /// <summary>
       /// Rotates the assembly about the Z axis through its location point, so that its reference
       /// direction lines up with transformDirection. The reference is -Y by default, or +Y when
       /// flipFrontView is set. The new transform is written only when it differs from the current
       /// one. Returns true only when SetTransform was called.
       /// </summary>
       public static bool SetAssemblyTransform(AssemblyInstance instance, XYZ transformDirection, Element mainElement, bool flipFrontView = false, bool isUpdateOperation = false)
       {
           try
           {
               // New assemblies always rotate, but updates rotate only when flipFrontView is set.
               // Example: isUpdateOperation true and flipFrontView false give false here, so the
               // method returns false without changes.
               bool btransform = !isUpdateOperation || (isUpdateOperation && flipFrontView);
               if (instance != null && transformDirection != null)
               {
                   if (btransform)
                   {
                       XYZ startingDirection = XYZ.BasisY.Negate();
                       if (flipFrontView)
                           startingDirection = XYZ.BasisY;
                       // AngleOnPlaneTo gives the counterclockwise angle about Z, in radians, from
                       // 0 up to 2π. Example: from -Y to +X the angle is π/2.
                       double angle = startingDirection.AngleOnPlaneTo(transformDirection, XYZ.BasisZ);
                       Transform assemblyTransform = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, LocationUtils.GetLocationPointPoint(instance));
                       // Overwriting Origin makes the transform map the local origin to the
                       // location point, replacing the translation that CreateRotationAtPoint
                       // computed.
                       assemblyTransform.Origin = LocationUtils.GetLocationPointPoint(instance);
                       Transform classTransform = instance.GetTransform();
                       // AlmostEqual avoids a write when the transforms already match within
                       // tolerance, so repeated calls leave the document unchanged.
                       if (!classTransform.AlmostEqual(assemblyTransform))
                       {
                           instance.SetTransform(assemblyTransform);
                           return true;
                       }
                   }
               }
           }
           catch
           {
           }
           return false;
       }

       /// <summary>
       /// Keeps, in input order, the ids of assemblies whose AllowsAssemblyViewCreation returns
       /// true. This gives the id list that CreateAllAssemblyViews takes. A null item throws inside
       /// the per-item try and is skipped.
       /// </summary>
       public static List<ElementId> GetCreatedAssembliesForViews(List<AssemblyInstance> createdAssemblies)
       {
           List<ElementId> toReturn = new List<ElementId>();
           try
           {
               if (createdAssemblies != null)
               {
                   foreach (AssemblyInstance createdAssembly in createdAssemblies)
                   {
                       try
                       {
                           if (createdAssembly.AllowsAssemblyViewCreation())
                           {
                               toReturn.Add(createdAssembly.Id);
                           }
                       }
                       catch
                       {
                       }
                   }
               }
           }
           catch
           {
           }
           return toReturn;
       }
   }
}
