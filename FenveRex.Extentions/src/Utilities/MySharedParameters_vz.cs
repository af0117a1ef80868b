/*
 * Makes sure a set of shared parameters exists in a Revit shared parameter file and is bound to
 * the wanted categories in a project document. CreateSharedParameters opens or creates the file
 * and a named group, then gathers the document's existing bindings for the requested names.
 * CheckBindings decides whether those bindings cover every wanted category; if not, one more pass
 * runs with a freshly emptied file. InsertParameterBindings then binds each missing parameter or
 * widens an existing one. Every file access sets the application-wide SharedParametersFilename.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Devices;

namespace FenveRex.Extentions.Utilities 
{
	
	
	internal class MySharedParameters_vz
	{
		/// <summary>
		/// Describes one wanted parameter. It shares its name with Autodesk.Revit.DB.Definition,
		/// which is why the Revit type is written out in full in this class.
		/// </summary>
		public class Definition
		{
			public string Name;

			public ParameterType ParameterType;

			/// <summary>
			/// INVALID is kept when a constructor does not set a group, and it is passed straight
			/// to the binding map as the parameter's group.
			/// </summary>
			public BuiltInParameterGroup ParameterGroup = BuiltInParameterGroup.INVALID;

			public CategorySet Categories;

			/// <summary>
			/// Chooses an instance binding when true and a type binding when false in
			/// InsertParameterBindings.
			/// </summary>
			public bool InstanceParameter = true;

			/// <summary>
			/// Compared with the visibility column of an existing shared parameter file; a
			/// difference makes that file get emptied and rebuilt.
			/// </summary>
			public bool Visible = true;

			public Definition(string Name, ParameterType ParameterType, CategorySet Categories)
			{
				this.Name = Name;
				this.ParameterType = ParameterType;
				this.Categories = Categories;
				this.Visible = true;
			}

			public Definition(string Name, ParameterType ParameterType, CategorySet Categories, bool Visible)
			{
				this.Name = Name;
				this.ParameterType = ParameterType;
				this.Categories = Categories;
				this.Visible = Visible;
			}

			public Definition(string Name, ParameterType ParameterType, BuiltInParameterGroup ParameterGroup, CategorySet Categories, bool Visible)
			{
				this.Name = Name;
				this.ParameterType = ParameterType;
				this.ParameterGroup = ParameterGroup;
				this.Categories = Categories;
				this.Visible = Visible;
			}

			public Definition(string Name, ParameterType ParameterType, BuiltInParameterGroup ParameterGroup, bool InstanceParameter, CategorySet Categories, bool Visible)
			{
				this.Name = Name;
				this.ParameterType = ParameterType;
				this.ParameterGroup = ParameterGroup;
				this.InstanceParameter = InstanceParameter;
				this.Categories = Categories;
				this.Visible = Visible;
			}
		}

		/// <summary>
		/// With DeleteIfExist false, the file is opened through the overload that may empty it on a
		/// visibility mismatch; with true, the flag goes to ApplicationData.GetFileName. The named
		/// group is created when missing, so any non-null result holds that group.
		/// </summary>
		private static DefinitionGroup CreateParametersDefinitionGroup(UIApplication app, string FileName, string GroupName, Dictionary<string, Definition> paramDefs, ref bool DeleteIfExist)
		{
			DefinitionFile definitionFile = null;
			if (!DeleteIfExist)
			{
				definitionFile = AccessOrCreateExternalSharedParameterFile(app, FileName, paramDefs);
			}
			else
			{
				definitionFile = AccessOrCreateExternalSharedParameterFile(app, FileName, DeleteIfExist);
			}
			if (definitionFile == null)
			{
				return null;
			}
			DefinitionGroups groups = definitionFile.Groups;
			DefinitionGroup definitionGroup = groups[GroupName];
			if (definitionGroup == null)
			{
				groups.Create(GroupName);
				definitionGroup = groups[GroupName];
			}
			return definitionGroup;
		}

		/// <summary>
		/// Each paramDefs key must equal its Definition.Name, because the dictionaries below are
		/// indexed both by binding name and by paramDef.Name. A null oDocument means the active
		/// document is used, which also enables the template pass at the end.
		/// </summary>
		public static void CreateSharedParameters(UIApplication app, string FileName, string GroupName, Dictionary<string, Definition> paramDefs, Document oDocument = null, bool RecreateParameterList = true)
		{
			FormProgressThread.ProgressComment("Creating shared parameters file");
			bool recreateFile = false;
			bool parametersBound = false;
			DefinitionGroup definitionGroup;
			Dictionary<string, CategorySet> boundCategories;
			Dictionary<string, Dictionary<int, ElementBinding>> binddings;
			Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> defs;
			// Runs at most twice. If CheckBindings fails on the first pass, recreateFile becomes
			// true, and the second pass rebuilds from an emptied file and then breaks
			// unconditionally.
			while (true)
			{
				definitionGroup = CreateParametersDefinitionGroup(app, FileName, GroupName, paramDefs, ref recreateFile);
				if (definitionGroup == null)
				{
					return;
				}
				boundCategories = new Dictionary<string, CategorySet>();
				binddings = new Dictionary<string, Dictionary<int, ElementBinding>>();
				defs = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();
				// Seeding every requested name keeps the indexing below valid for parameters the
				// document has never bound.
				foreach (Definition paramDef in paramDefs.Values)
				{
					boundCategories[paramDef.Name] = new CategorySet();
					binddings[paramDef.Name] = new Dictionary<int, ElementBinding>();
					defs[paramDef.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
				}
				FormProgressThread.ProgressComment("Checking shared parameters");
				DefinitionBindingMapIterator definitionBindingMapIterator = null;
				definitionBindingMapIterator = ((oDocument == null) ? app.ActiveUIDocument.Document.ParameterBindings.ForwardIterator() : oDocument.ParameterBindings.ForwardIterator());
				while (definitionBindingMapIterator.MoveNext())
				{
					Binding binding = definitionBindingMapIterator.Current as Binding;
					Autodesk.Revit.DB.Definition key = definitionBindingMapIterator.Key;
					string name = key.Name;
					if (paramDefs.ContainsKey(name) && binding is ElementBinding)
					{
						ElementBinding elementBinding = binding as ElementBinding;
						foreach (Category category in elementBinding.Categories)
						{
							if (!boundCategories[name].Contains(category))
							{
								boundCategories[name].Insert(category);
							}
						}
						// Using Count as the key appends in iterator order, so the first match
						// lands at index 0 and a second one at index 1.
						binddings[name][binddings[name].Count] = (binding as ElementBinding);
						defs[name][defs[name].Count] = key;
					}
				}
				FormProgressThread.ProgressComment("Creating shared parameters");
				if (recreateFile || CheckBindings(paramDefs, binddings, defs, boundCategories))
				{
					break;
				}
				recreateFile = true;
			}
			foreach (Definition paramDef in paramDefs.Values)
			{
				if (binddings[paramDef.Name].Count > 0)
				{
					// Only the first found definition's type is compared; on a mismatch, the user
					// is told and that parameter is left untouched.
					if (defs[paramDef.Name][0].ParameterType != paramDef.ParameterType)
					{
						Interaction.MsgBox("Shared parameter '" + paramDef.Name + "' already exists and has a wrong type.\r\n'" + paramDef.Name + "' must be type of '" + paramDef.ParameterType.ToString() + "'.\r\nDelete this parameter and run configuration one more time.", MsgBoxStyle.Exclamation, "Error");
						continue;
					}
					bool categoriesMissing = false;
					string missingCategoryNames = "";
					CategorySet categorySet = app.Application.Create.NewCategorySet();
					// categorySet is filled after this constructor runs; the Definition holds the
					// same set object, so the insertions below show up in it.
					Definition definition = new Definition(paramDef.Name, paramDef.ParameterType, paramDef.ParameterGroup, paramDef.InstanceParameter, categorySet, paramDef.Visible);
					foreach (Category category in paramDef.Categories)
					{
						if (!boundCategories[paramDef.Name].Contains(category))
						{
							missingCategoryNames = missingCategoryNames + category.Name + "\r\n";
							categoriesMissing = true;
							categorySet.Insert(category);
						}
					}
					if (categoriesMissing)
					{
						bool inserted = false;
						try
						{
							// Definition is a copy of paramDef whose categories are the missing ones
							// plus those already bound.
							foreach (Category boundCategory in boundCategories[paramDef.Name]) categorySet.Insert(boundCategory);
							// If this call throws, parametersBound keeps its earlier value, and
							// the finally block still lists the missing categories.
							inserted = InsertParameterBindings(app, oDocument, definitionGroup, definition);
							parametersBound = true;
						}
						catch (Exception)
						{
						}
						finally
						{
							// Reached both when InsertParameterBindings returns false and when it
							// throws, since the empty catch swallows the exception.
							if (!inserted)
							{
								Interaction.MsgBox("Unable to add categories to existing shared parameter.\r\nShared parameter '" + paramDef.Name + "' already exists.\r\n\r\nDelete parameter and run configuration one more time or add these categories to parameter:\r\n" + missingCategoryNames, MsgBoxStyle.Exclamation, "Error");
							}
						}
					}
				}
				else
				{
					// A parameter with no existing binding is bound with its own categories; the
					// returned result is not checked.
					InsertParameterBindings(app, oDocument, definitionGroup, paramDef);
					parametersBound = true;
				}
			}
			FormProgressThread.ProgressComment("");
			try
			{
				// Runs only for the active document and only after something was bound; the
				// recursive call passes a document, so it cannot start this pass again.
				if (RecreateParameterList && parametersBound && oDocument == null)
				{
					string fileName = Process.GetCurrentProcess().MainModule.FileName;
					// Swaps the host executable's extension for ini: C:\App\app.exe becomes
					// C:\App\app.ini.
					fileName = fileName.Substring(0, fileName.LastIndexOf(".") + 1) + "ini";
					if (File.Exists(fileName))
					{
						IniReader iniReader = new IniReader(fileName);
						string templatePath = iniReader.ReadString("Directories", "DefaultTemplate", "");
						if (!string.IsNullOrEmpty(templatePath))
						{
							// Resolves the template path relative to the ini file's folder;
							// Path.Combine returns it unchanged when it is already absolute.
							templatePath = Path.Combine(Path.GetDirectoryName(fileName), templatePath);
							if (File.Exists(templatePath))
							{
								// Builds a new project from the template, applies the same
								// parameters and closes it without saving; any failure is
								// swallowed below.
								oDocument = app.Application.NewProjectDocument(templatePath);
								CreateSharedParameters(app, FileName, GroupName, paramDefs, oDocument, true);
								oDocument.Close(false);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns false as soon as a requested parameter that already has a binding of the right
		/// type lacks one of its wanted categories. Unbound or wrongly typed parameters do not make
		/// it fail.
		/// </summary>
		private static bool CheckBindings(Dictionary<string, Definition> paramDefs, Dictionary<string, Dictionary<int, ElementBinding>> pBindings, Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> pDefs, Dictionary<string, CategorySet> pCatsBinded)
		{
			foreach (Definition paramDef in paramDefs.Values)
			{
				if (pBindings[paramDef.Name].Count > 0 && pDefs[paramDef.Name][0].ParameterType == paramDef.ParameterType)
				{
					bool categoriesMissing = false;
					string missingCategoryNames = "";
					foreach (Category category in paramDef.Categories)
					{
						if (!pCatsBinded[paramDef.Name].Contains(category))
						{
							missingCategoryNames = missingCategoryNames + category.Name + "\r\n";
							categoriesMissing = true;
						}
					}
					if (categoriesMissing)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the external definition from the group by name, or creates it with the given type
		/// and visibility. It is then bound to paramDef.Categories as an instance or type binding.
		/// ReInsert is tried only when Insert returns false, and the result is true if either call
		/// succeeded.
		/// </summary>
		private static bool InsertParameterBindings(UIApplication app, Document doc, DefinitionGroup informationCollection, Definition paramDef)
		{
			Autodesk.Revit.DB.Definition definition = informationCollection.Definitions[paramDef.Name];
			if (definition == null)
			{
				informationCollection.Definitions.Create(paramDef.Name, paramDef.ParameterType, paramDef.Visible);
				definition = informationCollection.Definitions[paramDef.Name];
			}
			ElementBinding elementBinding = null;
			if (paramDef.InstanceParameter)
			{
				elementBinding = app.Application.Create.NewInstanceBinding(paramDef.Categories);
			}
			else
			{
				elementBinding = app.Application.Create.NewTypeBinding(paramDef.Categories);
			}
			bool result = false;
			if (doc == null)
			{
				result = app.ActiveUIDocument.Document.ParameterBindings.Insert(definition, elementBinding, paramDef.ParameterGroup) || app.ActiveUIDocument.Document.ParameterBindings.ReInsert(definition, elementBinding, paramDef.ParameterGroup);
			}
			else
			{
				result = doc.ParameterBindings.Insert(definition, elementBinding, paramDef.ParameterGroup) || doc.ParameterBindings.ReInsert(definition, elementBinding, paramDef.ParameterGroup);
			}
			return result;
		}

		public static DefinitionFile AccessOrCreateExternalSharedParameterFile(Application app, string SharedParameterFileName)
		{
			// Creates an empty UTF-16 file when none exists so OpenSharedParameterFile has a file
			// to open.
			string fileName = ApplicationData.GetFileName(SharedParameterFileName, false);
			Computer computer = new Computer();
			if (!computer.FileSystem.FileExists(fileName))
			{
				computer.FileSystem.WriteAllText(fileName, string.Empty, false, Encoding.Unicode);
			}
			app.SharedParametersFilename = fileName;
			return app.OpenSharedParameterFile();
		}

		public static DefinitionFile AccessOrCreateExternalSharedParameterFile(UIApplication app, string SharedParameterFileName, bool DeleteIfExist)
		{
			// DeleteIfExist goes to ApplicationData.GetFileName; an empty file is written only
			// when the returned path does not exist.
			string fileName = ApplicationData.GetFileName(SharedParameterFileName, DeleteIfExist);
			Computer computer = new Computer();
			if (!computer.FileSystem.FileExists(fileName))
			{
				computer.FileSystem.WriteAllText(fileName, string.Empty, false, Encoding.Unicode);
			}
			app.Application.SharedParametersFilename = fileName;
			return app.Application.OpenSharedParameterFile();
		}

		public static DefinitionFile AccessOrCreateExternalSharedParameterFile(UIApplication app, string SharedParameterFileName, Dictionary<string, Definition> paramDefs)
		{
			string fileName = ApplicationData.GetFileName(SharedParameterFileName, false);
			Computer computer = new Computer();
			if (!computer.FileSystem.FileExists(fileName))
			{
				computer.FileSystem.WriteAllText(fileName, string.Empty, false, Encoding.Unicode);
			}
			else
			{
				// Rows are parsed only after the line starting with *PARAM, matched
				// case-insensitively; that header line itself is not parsed, because the flag is
				// set after the row check.
				bool inParameterRows = false;
				StreamReader streamReader = new StreamReader(fileName);
			    string line;
			    do
				{
					line = streamReader.ReadLine();
					if (line == null)
					{
						break;
					}
					if (inParameterRows)
					{
						string[] fields = line.Split("\t".ToCharArray());
						// Only rows with exactly seven tab-separated fields count: field 2 is the
						// name and field 6 the visible flag. A value of 1 means visible and any
						// other number means hidden, while a non-numeric flag makes
						// Convert.ToInt32 throw out of this method.
						if (fields.Length == 7)
						{
							bool visible = false;
							int visibleValue = Convert.ToInt32(fields[6]);
							if (visibleValue == 0)
							{
								visible = false;
							}
							else if (visibleValue == 1)
							{
								visible = true;
							}
							string parameterName = fields[2];
							if (!paramDefs.ContainsKey(parameterName) || visible == paramDefs[parameterName].Visible)
							{
								// In a do-while, continue jumps to the line != null test, which is
								// true here, so reading goes on with the next row.
								continue;
							}
							// For example, a row named Width with flag 1, while
							// paramDefs["Width"].Visible is false, lands here. The file at the
							// path returned with true is overwritten with empty text and scanning
							// stops.
							streamReader.Close();
							fileName = ApplicationData.GetFileName(SharedParameterFileName, true);
							computer.FileSystem.WriteAllText(fileName, string.Empty, false, Encoding.Unicode);
							break;
						}
					}
					if (line.Length >= 6 && line.Substring(0, 6).ToUpper() == "*PARAM")
					{
						inParameterRows = true;
					}
				}
				while (line != null);
				streamReader.Close();
			}
			// fileName is either the original path or the emptied one found after a visibility
			// mismatch.
			app.Application.SharedParametersFilename = fileName;
			return app.Application.OpenSharedParameterFile();
		}
	}
 
}
