// The categories of the tree and the ones the user has picked.
using System.Collections.Generic;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common.Categories
{
    public class CategoryManager
    {
        public CategoryManager(IDataService dataService)
        {
            // Only media categories are loaded; a null service or a null result leaves an empty
            // list.
            var all = dataService?.GetCategories(CategoryType.Media);
            AllCategories = all != null ? new List<string>(all) : new List<string>();
        }

        public List<string> AllCategories { get; }

        public IList<string> Categories { get; } = new List<string>();

        public bool HasCategories => Categories.Count > 0;

        public bool Add(string category)
        {
            category = category?.Trim();
            // Trims first, then rejects empty text and any name already present ignoring case, so
            // "Family" is refused after "family".
            if (string.IsNullOrEmpty(category) || AllCategories.Exists(c => string.Equals(c, category, System.StringComparison.CurrentCultureIgnoreCase)))
                return false;
            AllCategories.Add(category);
            return true;
        }

        /// <summary>
        /// Selecting twice adds once and deselecting an absent name does nothing; matching here is
        /// exact, unlike Add.
        /// </summary>
        public void Select(string category, bool selected)
        {
            if (selected && !Categories.Contains(category))
                Categories.Add(category);
            else if (!selected)
                Categories.Remove(category);
        }
    }
}
