// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): views, their graphic overrides
// (category, element and filter overrides) and view filters.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's View has no public constructor; views come from creation methods such as
    /// View3D.CreateIsometric.
    /// </summary>
    public class View : Element
    {
        private readonly Dictionary<ElementId, OverrideGraphicSettings> categoryOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> elementOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> filterOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public View() { }

        /// <summary>
        /// Settable here; Revit's View.IsTemplate is read-only.
        /// </summary>
        public bool IsTemplate { get; set; }

        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings overrideGraphicSettings) =>
            categoryOverrides[categoryId] = overrideGraphicSettings;

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            elementOverrides[elementId] = overrideGraphicSettings;

        // Applies the filter to the view and sets its overrides.
        public void SetFilterOverrides(ElementId filterElementId, OverrideGraphicSettings overrideGraphicSettings) =>
            filterOverrides[filterElementId] = overrideGraphicSettings;

        public OverrideGraphicSettings GetCategoryOverrides(ElementId categoryId) => Find(categoryOverrides, categoryId);
        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) => Find(elementOverrides, elementId);
        public OverrideGraphicSettings GetFilterOverrides(ElementId filterElementId) => Find(filterOverrides, filterElementId);
        public bool IsFilterApplied(ElementId filterElementId) => filterOverrides.ContainsKey(filterElementId);

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            foreach (ElementId id in elementIdSet) HiddenElements.Add(id);
        }

        internal HashSet<ElementId> HiddenElements { get; } = new HashSet<ElementId>();

        // A copy, so that changing what is returned leaves the view as it is.
        private static OverrideGraphicSettings Find(Dictionary<ElementId, OverrideGraphicSettings> overrides, ElementId id) =>
            overrides.TryGetValue(id, out OverrideGraphicSettings settings) ? new OverrideGraphicSettings(settings) : new OverrideGraphicSettings();
    }

    public class View3D : View
    {
        public View3D() { }
    }

    // Graphic overrides as in Revit 2017: nothing is overridden until set (invalid colour, invalid pattern).
    public class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }

        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            ProjectionFillColor = other.ProjectionFillColor;
            ProjectionFillPatternId = other.ProjectionFillPatternId;
        }

        public Color ProjectionFillColor { get; private set; } = Color.InvalidColorValue;
        public ElementId ProjectionFillPatternId { get; private set; } = ElementId.InvalidElementId;
        // The host sets no surface transparency.
        public int Transparency => 0;

        public OverrideGraphicSettings SetProjectionFillColor(Color color)
        {
            ProjectionFillColor = color;
            return this;
        }

        public OverrideGraphicSettings SetProjectionFillPatternId(ElementId fillPatternId)
        {
            ProjectionFillPatternId = fillPatternId;
            return this;
        }
    }

    // A view filter: the categories it applies to and rules an element must pass.
    public class ParameterFilterElement : Element
    {
        private readonly List<ElementId> categories;
        private readonly List<FilterRule> rules;

        /// <summary>
        /// Revit builds these only through ParameterFilterElement.Create, with a document and a
        /// name. Here the categories and rules are given directly.
        /// </summary>
        public ParameterFilterElement(ICollection<ElementId> categories, IList<FilterRule> rules)
        {
            this.categories = new List<ElementId>(categories);
            this.rules = new List<FilterRule>(rules);
        }

        public ICollection<ElementId> GetCategories() => new List<ElementId>(categories);
        public IList<FilterRule> GetRules() => new List<FilterRule>(rules);
    }

    public abstract class FilterRule
    {
        protected FilterRule() { }

        public abstract bool ElementPasses(Element element);
    }
}
