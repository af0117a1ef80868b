/*
 * Works out which field-group flags a saved selection touches. GetAgregattedGroupsFromFields
 * matches each selected field name against the localized captions of the filter's fields. It
 * follows the first match's first group name to a Group, localizes that group's mlCode and passes
 * the text to GetAgregattedGroupFromGroupName. That method ORs in each flag whose localized
 * caption equals the text.
 */
namespace FenveRex.Extentions.Common.Controls.DataSerializations
{
	using System.Collections.Generic;
	using System.Text;

	using Tallenex.Mui;

	using NordeMex.Global;
	using NordeMex.DebugUtilities;

	
	public static class GroupUtils
	{
		public static ElementFieldGroups GetAgregattedGroupsFromFields(ElementFilterSelected elementFilterSelected, ElementFilter elementFilter)
		{
			
			// Starting from Common means that flag is set in every result, even when nothing
			// matches.
			ElementFieldGroups agregatedFieldGroup = ElementFieldGroups.Common;

			// The outer catch swallows any failure, such as a null Fields list on the selection or
			// a null Groups list on the filter. The flags gathered up to that point are then
			// returned.
			try
			{
				// Selected names are compared with Localization.GetString(mlCode), not with
				// Field.Name. A field whose lookup throws is skipped by the inner catch.
				foreach(string filedName in elementFilterSelected.Fields)
				{
					List<Field> fileds = new List<Field>();
					if(elementFilter.Fields != null)
					{
					
						foreach (Field field in elementFilter.Fields)
						{
							if (field != null)
							{
								if (field.mlCode != null)
								{
									try
									{
										if (Localization.GetString(field.mlCode) == filedName)
										{
											fileds.Add(field);
										}
									}
									catch
									{

									}

								}
							}
						}

					}

				
					// Only the first matching field and the first entry of its GroupCollection
					// decide the group. Later matches are ignored.
					if (fileds.Count != 0)
					{
						if (fileds[0].GroupCollection != null)
						{
							if (fileds[0].GroupCollection.Count != 0)
							{

								List<Group> gr = new List<Group>();
								// A group qualifies only if it has a non-null Name and mlCode and
								// its Name equals that first group name. Only the first qualifying
								// group is localized.
								foreach (Group gropus in elementFilter.Groups)
								{
									if(gropus != null)
									{
										if (gropus.Name != null && fileds[0].GroupCollection[0] != null)
										{
											if (gropus.mlCode != null)
											{
												if (gropus.Name == fileds[0].GroupCollection[0] )
												{
													gr.Add(gropus);
												}
											}
									
										}
									}
							
								}

								if (gr != null)
								{
									if (gr.Count != 0)
									{
										string groupName = Localization.GetString(gr[0].mlCode);

										GetAgregattedGroupFromGroupName(ref agregatedFieldGroup, groupName);
									}
								}
							}
						}

					

					}
				}
			}catch
			{

			}

			return agregatedFieldGroup;
		}

		/// <summary>
		/// Each of the six checks is independent and only ORs a flag in, so an unmatched name
		/// leaves the value unchanged. For example, a name equal to the Host caption turns Common
		/// into Common | Host.
		/// </summary>
		public static void GetAgregattedGroupFromGroupName(ref ElementFieldGroups agregatedFieldGroup, string groupName)
		{
			if (groupName == Localization.GetString("globalCaptionArchitectural"))
			{
				agregatedFieldGroup |= ElementFieldGroups.Architectural;
			}


			if (groupName == Localization.GetString("globalCaptionCommon"))
			{
				agregatedFieldGroup |= ElementFieldGroups.Common;
			}

			if (groupName == Localization.GetString("globalCaptionHost"))
			{
				agregatedFieldGroup |= ElementFieldGroups.Host;
			}

			if (groupName == Localization.GetString("globalCaptionMechanical"))
			{
				agregatedFieldGroup |= ElementFieldGroups.Mechanical;
			}

			if (groupName == Localization.GetString("globalCaptionCosts"))
			{
				agregatedFieldGroup |= ElementFieldGroups.Costs;
			}

			if (groupName == Localization.GetString("globalCaptionAssembly"))
			{
				agregatedFieldGroup |= ElementFieldGroups.Assembly;
			}
		}
	}
}
