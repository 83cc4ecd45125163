/*
 * When the module loads, it creates a ControlledWorkItem hosting ModuleController under the root
 * work item injected at construction, then runs it.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.Media
{
    public class Module : ModuleInit
    {
        private WorkItem _rootWorkItem;

        [InjectionConstructor]
        public Module(
            [ServiceDependency]WorkItem rootWorkItem)
        {
            _rootWorkItem = rootWorkItem;
        }
        public override void Load()
        {
            // The base load runs first, before the child work item is created.
            base.Load();
            var workItem = _rootWorkItem.WorkItems.AddNew<ControlledWorkItem<ModuleController>>();
            workItem.Run();
        }
    }
}
