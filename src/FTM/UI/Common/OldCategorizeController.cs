// Base of the controllers that copy media and let the user pick categories for it.
using FTM.UI.Common.Categories;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common
{
    public class OldCategorizeController : WorkItemController
    {
        protected CategoryManager categoryManager;

        [ServiceDependency]
        public IDataService DataService { get; set; }

        protected void InitializeCategoryManager()
        {
            categoryManager = new CategoryManager(DataService);
        }
    }
}
