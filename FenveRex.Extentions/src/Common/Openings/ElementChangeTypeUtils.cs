/*
 * Turns ElementChangeType values into localized captions, text colors, tree node styles and grid
 * colors. GetName gives the general caption, and GetNameForDamper replaces some cases before
 * falling back to it. The list overload builds one combined caption from several changes. The two
 * caption sets hold the captions that count as changes for general nodes and for dampers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.CutOpening;

namespace FenveRex.Extentions.Common.Openings
{
	public static class ElementChangeTypeUtils
	{
		/// <summary>
		/// Holds the captions GetName returns for the changed states, plus the literal "INVALID".
		/// The captions for None and not-found are not included.
		/// </summary>
		public static HashSet<string> NodesWithChanges = new HashSet<string>
			{
				Mui.Localization.GetString("globalCaptionDelete"),
				Mui.Localization.GetString("globalCaptionCreateNew"),
				Mui.Localization.GetString("globalCaptionChangePosition"),
				Mui.Localization.GetString("globalCaptionChangeDimension"),
				Mui.Localization.GetString("globalCaptionChangeShape"),
				Mui.Localization.GetString("globalCaptionChangeHost"),
				Mui.Localization.GetString("globalCaptionChangeCutOffset"),
				Mui.Localization.GetString("globalCaptionChangeInsulThick"),
				Mui.Localization.GetString("globalCaptionUnjoin"),
				"INVALID"
			};

		/// <summary>
		/// Unlike the general set, this set contains the changed-type caption and has no delete or
		/// host captions.
		/// </summary>
		public static HashSet<string> NodesWithChangesForDampers = new HashSet<string>
			{
				Mui.Localization.GetString("globalCaptionCreateNew"),
				Mui.Localization.GetString("globalCaptionChangePosition"),
				Mui.Localization.GetString("globalCaptionChangeDimension"),
				Mui.Localization.GetString("globalCaptionChangedType")
			};

		/// <summary>
		/// NotFoundInReadFile and NotFound share one caption. Any value not listed, such as INVALID
		/// or ChangedType, comes back as its enum name from ToString.
		/// </summary>
		public static String GetName(this ElementChangeType changeType)
		{
			switch (changeType)
			{
				case ElementChangeType.None: return Mui.Localization.GetString("globalCaptionCreated");
				case ElementChangeType.Delete: return Mui.Localization.GetString("globalCaptionDelete");
				case ElementChangeType.Add: return Mui.Localization.GetString("globalCaptionCreateNew");
				case ElementChangeType.ChangePosition: return Mui.Localization.GetString("globalCaptionChangePosition");
				case ElementChangeType.ChangeDimension: return Mui.Localization.GetString("globalCaptionChangeDimension");

				case ElementChangeType.NotFoundInReadFile:
				case ElementChangeType.NotFound:
                    return Mui.Localization.GetString("globalCaptionNotFoundInXml");

                case ElementChangeType.ChangeForm: return Mui.Localization.GetString("globalCaptionChangeShape");
				case ElementChangeType.ChangeHost: return Mui.Localization.GetString("globalCaptionChangeHost");
				case ElementChangeType.ChangeCutOffset: return Mui.Localization.GetString("globalCaptionChangeCutOffset");
				case ElementChangeType.ChangeInsulationThickness: return Mui.Localization.GetString("globalCaptionChangeInsulThick");
				case ElementChangeType.Unjoin: return Mui.Localization.GetString("globalCaptionUnjoin");
				case ElementChangeType.DeletedLinkedWindow: return Mui.Localization.GetString("globalCaptionLinkedWindowDeleted");
				case ElementChangeType.DeletedLinkedFileInstance: return Mui.Localization.GetString("globalCaptionLinkedFileInstanceNotFound");
			}
			return changeType.ToString();
		}

		/// <summary>
		/// Damper-specific values are handled first, and None gets a damper-specific created
		/// caption. Everything else goes to GetName; for example, ChangePosition yields the
		/// globalCaptionChangePosition text.
		/// </summary>
		public static String GetNameForDamper(ElementChangeType changeType)
		{
			switch (changeType)
			{
				case ElementChangeType.INVALID: return Mui.Localization.GetString("globalCaptionInvalid");
				case ElementChangeType.ChangedType: return Mui.Localization.GetString("globalCaptionChangedType");
				case ElementChangeType.Deleted: return Mui.Localization.GetString("globalCaptionDeleted");
				case ElementChangeType.NotConnected: return Mui.Localization.GetString("globalCaptionNotConnected");
				case ElementChangeType.InvalidChangeType: return Mui.Localization.GetString("globalCaptionInvalidChangeType");
				case ElementChangeType.NotFoundStructuralHost: return Mui.Localization.GetString("globalCaptionNotFoundHost");
				case ElementChangeType.None: return Mui.Localization.GetString("globalCaptionCreatedDamper");
			}

			return GetName(changeType);
		}

		/// <summary>
		/// An empty list returns the created-damper caption, and a null list throws. Position is
		/// always written first, whatever its place in the list; size and type follow in list
		/// order, and repeats are written again. For example, [ChangedType, ChangePosition] gives
		/// "&lt;Change&gt; &lt;Position&gt;, &lt;Type&gt;". The first INVALID, NotConnected,
		/// InvalidChangeType or NotFoundStructuralHost found returns that caption alone. Other
		/// values, such as Delete, add nothing, so a list of only those returns the bare change
		/// caption.
		/// </summary>
		internal static string GetNameForDamper(List<ElementChangeType> changes)
		{
			string result = Mui.Localization.GetString("globalCaptionChange");

			if (changes.Count > 0)
			{
				if (changes.Contains(ElementChangeType.ChangePosition))
					result += " " + Mui.Localization.GetString("globalCaptionPosition") + ",";

				foreach (ElementChangeType item in changes)
				{
					if (item != ElementChangeType.ChangePosition)
					{
						switch (item)
						{
							case ElementChangeType.INVALID: return Mui.Localization.GetString("globalCaptionInvalid");
							case ElementChangeType.ChangeDimension:
								result += " " + Mui.Localization.GetString("globalCaptionSize") + ",";
								break;
							case ElementChangeType.ChangedType:
								result += " " + Mui.Localization.GetString("globalCaptionType") + ",";
								break;
							case ElementChangeType.NotConnected: return Mui.Localization.GetString("globalCaptionNotConnected");
							case ElementChangeType.InvalidChangeType: return Mui.Localization.GetString("globalCaptionInvalidChangeType");
							case ElementChangeType.NotFoundStructuralHost: return Mui.Localization.GetString("globalCaptionNotFoundHost");
						}
					}
				}

				// Only the single trailing comma left by the last appended part is removed.
				if (result.EndsWith(","))
					result = result.Substring(0, result.Length - 1);
			}
			else
				return Mui.Localization.GetString("globalCaptionCreatedDamper");

			return result;
		}

        /// <summary>
        /// Only INVALID, None and NotFound count as unchanged; every other value, including
        /// NotFoundInReadFile and Add, counts as changed.
        /// </summary>
        public static bool IsChangedChangeType(ElementChangeType changeType)
        {
            try
            {
                switch (changeType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                    case ElementChangeType.NotFound: return false;
                    default: return true;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Same as IsChangedChangeType except that Add also counts as unchanged.
        /// </summary>
        public static bool IsChangedChangeTypeJoined(ElementChangeType changeType)
        {
            try
            {
                switch (changeType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                    case ElementChangeType.NotFound:
                    case ElementChangeType.Add: return false;
                    default: return true;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Values not listed, including INVALID and NotFound, fall back to black, the same as None.
        /// </summary>
        public static System.Drawing.Color GetColor(this ElementChangeType changeType)
		{
			switch (changeType)
			{
				case ElementChangeType.None: return System.Drawing.Color.Black;
				case ElementChangeType.Add: return System.Drawing.Color.Green;
				case ElementChangeType.Delete:
				case ElementChangeType.Deleted:
				case ElementChangeType.DeletedLinkedWindow:
				case ElementChangeType.DeletedLinkedFileInstance:
                    return System.Drawing.Color.Red;
				case ElementChangeType.ChangePosition: return System.Drawing.Color.Orange;
				case ElementChangeType.ChangeDimension:
				case ElementChangeType.ChangedType:
					return System.Drawing.Color.Blue;
			}
			return System.Drawing.Color.Black;
		}

		/// <summary>
		/// None is the only bold case. Values not listed keep the defaults of a new
		/// TreeViewNodeStyle, including the linked-deletion values, which GetColor shows in red.
		/// </summary>
		public static TreeViewNodeStyle GetTreeViewNodeStyle(ElementChangeType changeType)
		{
			TreeViewNodeStyle style = new TreeViewNodeStyle();

			switch (changeType)
			{
				case ElementChangeType.None:
					style.Bold = true;
					style.TextColor = System.Drawing.Color.Black;
					break;
				case ElementChangeType.Add: style.TextColor = System.Drawing.Color.Green; break;

				case ElementChangeType.INVALID:
				case ElementChangeType.Delete:
				case ElementChangeType.Deleted:
				case ElementChangeType.NotConnected:
				case ElementChangeType.InvalidChangeType:
				case ElementChangeType.NotFoundStructuralHost:
					style.TextColor = System.Drawing.Color.Red; break;

				case ElementChangeType.ChangePosition: style.TextColor = System.Drawing.Color.Orange; break;
				case ElementChangeType.ChangeDimension:
				case ElementChangeType.ChangedType:
					style.TextColor = System.Drawing.Color.Blue; break;
			}

			return style;
		}

		/// <summary>
		/// Unlike GetColor, ChangeCutOffset is shown in soft blue here and INVALID in red. Values
		/// not listed fall back to VirtualRowColor, the same color as Add.
		/// </summary>
		public static System.Drawing.Color GetDataGridViewGroupingColor(ElementChangeType changeType)
		{
			switch (changeType)
			{
				case ElementChangeType.None: return GlobalColorValues.ResultColor;
				case ElementChangeType.Add: return GlobalColorValues.VirtualRowColor;
				case ElementChangeType.Delete:
				case ElementChangeType.Deleted:
				case ElementChangeType.NotConnected:
				case ElementChangeType.InvalidChangeType:
				case ElementChangeType.NotFoundStructuralHost:
				case ElementChangeType.DeletedLinkedWindow:
				case ElementChangeType.DeletedLinkedFileInstance:
                case ElementChangeType.INVALID:
					return GlobalColorValues.Red;

				case ElementChangeType.ChangePosition: return GlobalColorValues.Changed;

				case ElementChangeType.ChangeDimension:
				case ElementChangeType.ChangeCutOffset:
				case ElementChangeType.ChangedType:
					return GlobalColorValues.SoftBlue;
			}
			return GlobalColorValues.VirtualRowColor;
		}
	}
}
