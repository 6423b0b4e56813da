/*
 * Temporarily clears and hides a view's sketch plane while remembering its earlier state so it can
 * be put back. PushViewState records one SketchPlaneState per call in a static list shared by all
 * callers. PopAll restores every recorded entry and then empties that list. Both methods change
 * views, so they have to run where Revit allows document changes, and each batch of pushes expects
 * one PopAll.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using Autodesk.Revit.DB.Visual;
using SybeZa.ExtensionsSet;
namespace SybeZa.RevitTool
{
	/// <summary>
	/// Snapshot of a view, its sketch plane and whether that plane element was hidden in the view.
	/// </summary>
	public class SketchPlaneState
	{
		public View view { get; private set; }

		public SketchPlane sketchPlane { get; private set; }

		public bool IsHidden { get; private set; }

		public SketchPlaneState(View view, SketchPlane sketchPlane, bool bIsHidden)
		{
			this.IsHidden = bIsHidden;
			// An invalid plane leaves the property null, and PopAll then skips the entry.
			if (sketchPlane != null && sketchPlane.IsValidObject)
			{
				this.sketchPlane = sketchPlane;
			}
			this.view = view;
		}

		public override string ToString()
		{
			return string.Format("({0})草图平面{1}", (this.view != null && this.view.IsValidObject) ? this.view.Name : "不可用视图", (this.sketchPlane != null && this.sketchPlane.IsValidObject) ? string.Format("Name:{0},Prop[{1}]", this.sketchPlane.Name, this.IsHidden) : string.Empty);
		}
	}

	public class ViewSketchPlaneTool
	{
		private static List<SketchPlaneState> _sketchPlaneStateList;

		public static List<SketchPlaneState> sketchPlaneStateList
		{
			get
			{
				return ViewSketchPlaneTool._sketchPlaneStateList;
			}
		}

		public static void PushViewState(View view)
		{
			try
			{
				SketchPlane sketchPlane = view.SketchPlane;
				ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_SketchPlanes);
				// True when the view has an assigned plane that is still valid.
				if (!((sketchPlane == null) ? true : !sketchPlane.IsValidObject))
				{
					SketchPlaneState item = new SketchPlaneState(view, view.SketchPlane, view.GetIsElementHidden(sketchPlane.Id));
					// The hidden flag was saved above; the view is then detached from its plane
					// and the whole sketch-plane category is hidden.
					view.SketchPlane = null;
					view.SetCategoryHidden(BuiltInCategory.OST_SketchPlanes, true);
					ViewSketchPlaneTool._sketchPlaneStateList.Add(item);
				}
				else
				{
					// With no assigned plane, the first dependent element of the sketch-plane
					// category is recorded instead, and only the category is hidden.
					ElementId elementId = view.GetDependentElements(filter).FirstOrDefault();
					if (!((elementId == null) ? true : !elementId.IsValid()))
					{
						SketchPlane dependentSketchPlane = view.Document.GetElement(elementId) as SketchPlane;
						if (!((dependentSketchPlane == null) ? true : !dependentSketchPlane.IsValidObject))
						{
							SketchPlaneState dependentItem = new SketchPlaneState(view, dependentSketchPlane, view.GetIsElementHidden(dependentSketchPlane.Id));
							view.SetCategoryHidden(BuiltInCategory.OST_SketchPlanes, true);
							ViewSketchPlaneTool._sketchPlaneStateList.Add(dependentItem);
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		public static void PopAll()
		{
			bool restored;
			do
			{
				restored = false;
				foreach (SketchPlaneState item in ViewSketchPlaneTool._sketchPlaneStateList)
				{
					if (item == null)
					{
						continue;
					}
					View view = item.view;
					if (view != null && view.IsValidObject)
					{
						SketchPlane sketchPlane = item.sketchPlane;
						if (sketchPlane != null && sketchPlane.IsValidObject)
						{
							try
							{
								// A saved plane is put back only if the view has none now, and
								// only if it was not hidden; a hidden one leaves the view without
								// a plane.
								if (view.SketchPlane == null)
								{
									if (!item.IsHidden)
									{
										view.SketchPlane = sketchPlane;
									}
									else
									{
										view.SketchPlane = null;
									}
								}
								// The category visibility is set from the element's saved hidden
								// flag.
								view.SetCategoryHidden(BuiltInCategory.OST_SketchPlanes, item.IsHidden);
								restored = true;
							}
							catch (Exception ex)
							{
							}
						}
					}
				}
				// Clearing inside the loop makes the next pass find nothing, so restored becomes
				// false and the loop ends after at most two passes.
				ViewSketchPlaneTool._sketchPlaneStateList.Clear();
			}
			while (restored);
		}

		public ViewSketchPlaneTool()
		{
		}

		/// <summary>
		/// Creates the shared list once, before any static member is used.
		/// </summary>
		static ViewSketchPlaneTool()
		{
			ViewSketchPlaneTool._sketchPlaneStateList = new List<SketchPlaneState>();
		}
	}
}
