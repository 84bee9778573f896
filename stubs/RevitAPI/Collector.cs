// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): FilteredElementCollector and its
// filters, evaluated on the in-memory document. As in Revit, each call narrows the collector itself
// and returns it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        internal ElementFilter() { }

        internal abstract bool Passes(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoryId;

        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId((int)category)) { }
        public ElementCategoryFilter(ElementId categoryId) { this.categoryId = categoryId; }

        internal override bool Passes(Element element) => element.Category != null && element.Category.Id == categoryId;
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;

        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = new List<ElementFilter>(filters); }

        internal override bool Passes(Element element) => filters.Exists(f => f.Passes(element));
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly List<Predicate<Element>> conditions = new List<Predicate<Element>>();

        public FilteredElementCollector(Document document) { this.document = document; }

        // Only the elements shown in the view: not hidden there, with a category visible there.
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            View view = document.GetElement(viewId) as View;
            if (view == null)
                throw new ArgumentException("viewId is not a view of the document.", nameof(viewId));
            conditions.Add(e => e.Category != null && e.Category.get_Visible(view) && !e.IsHidden(view));
        }

        public FilteredElementCollector OfClass(Type type)
        {
            conditions.Add(e => type.IsInstanceOfType(e));
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            conditions.Add(filter.Passes);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            conditions.Add(e => !(e is ElementType));
            return this;
        }

        /// <summary>
        /// With no condition added, every element of the document passes TrueForAll and is returned
        /// in this stub, whereas Revit throws when a collector is iterated before any filter has
        /// been applied.
        /// </summary>
        public IList<Element> ToElements()
        {
            List<Element> result = new List<Element>();
            foreach (Element element in document.Elements)
                if (conditions.TrueForAll(c => c(element)))
                    result.Add(element);
            return result;
        }

        public IEnumerator<Element> GetEnumerator() => ToElements().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
